using AutoMapper;
using Syberia.Integration.Sigur.API.Models;
using Syberia.Integration.Sigur.Domain.Enums;
using Syberia.Integration.Sigur.Domain.Models;
using Syberia.Integration.Sigur.Domain.Models.Bases;

namespace Syberia.Integration.Sigur.Application.Mappers
{
    /// <summary>
    /// AutoMapper profile for admission document conversions.
    /// Provides mapping configurations between domain models and API DTOs.
    /// </summary>
    public class AdmissionDocumentProfile : Profile
    {
        /// <summary>
        /// Initializes a new instance of the AdmissionDocumentProfile class.
        /// </summary>
        public AdmissionDocumentProfile()
        {
            // Map from Domain Model to API DTO
            CreateMap<AdmissionDocumentPattern, AdmissionDocumentPatternDTO>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.SigurId))
                .ForMember(dest => dest.Type, opt => opt.MapFrom(src => src.Type.ToString()))
                .ForMember(dest => dest.Entity, opt => opt.MapFrom(src => ToEntity(src.Category)));

            // Map from API DTO to Domain Model
            CreateMap<AdmissionDocumentPatternDTO, AdmissionDocumentPattern>()
                .ForMember(dest => dest.SigurId, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.Type, opt => opt.MapFrom(src => Enum.Parse<DocumentType>(src.Type!, true)))
                .ForMember(dest => dest.Category, opt => opt.MapFrom(src => ToCategory(src.Entity)));

            CreateMap<AdmissionDocumentBase, AdmissionDocumentPatternDTO>()
                .ForMember(dest => dest.Id, opt => opt.Ignore())
                .ForMember(dest => dest.Value, opt => opt.Ignore())
                .ForMember(dest => dest.Type, opt => opt.MapFrom(src => src.Type.ToString()))
                .ForMember(dest => dest.Entity, opt => opt.MapFrom(src => ToEntity(src.Category)));

            CreateMap<AdmissionDocument, AdmissionDocumentDTO>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.PatternId));
        }

        /// <summary>
        /// Converts document holder category to Sigur entity name.
        /// </summary>
        private static string ToEntity(DocumentHolderCategory category) => category switch
        {
            DocumentHolderCategory.Employee => "EMPLOYEES",
            DocumentHolderCategory.Vehicle => "VEHICLES",
            DocumentHolderCategory.Visitors => "VISITORS",
            _ => throw new ArgumentOutOfRangeException(nameof(category), category, "Неизвестная категория документа")
        };

        /// <summary>
        /// Parses Sigur entity name to document holder category.
        /// </summary>
        private static DocumentHolderCategory ToCategory(string? entity) => entity?.ToUpperInvariant() switch
        {
            "EMPLOYEES" => DocumentHolderCategory.Employee,
            "VEHICLES" => DocumentHolderCategory.Vehicle,
            "VISITORS" => DocumentHolderCategory.Visitors,
            _ => throw new ArgumentOutOfRangeException(nameof(entity), entity, "Неизвестная сущность документа")
        };
    }
}
