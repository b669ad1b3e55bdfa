using AutoMapper;
using Syberia.Integration.Sigur.API.DTO;
using Syberia.Integration.Sigur.API.DTO.Base;
using Syberia.Integration.Sigur.API.Models;
using Syberia.Integration.Sigur.Domain.Models;
using Syberia.Integration.Sigur.Domain.Models.Bases;

namespace Syberia.Integration.Sigur.Application.Mappers
{
    /// <summary>
    /// AutoMapper profile for AccessRule and AccessPoint model conversions.
    /// Provides mapping configurations between domain models and API DTOs.
    /// </summary>
    public class AccessRuleProfile : Profile
    {
        /// <summary>
        /// Initializes a new instance of the AccessRuleProfile class.
        /// Configures mapping rules for access rules, access points and their bindings.
        /// </summary>
        public AccessRuleProfile()
        {
            // Map from Domain Model to API DTO
            CreateMap<AccessRule, AccessRuleDTO>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.SigurId));

            // Map from API DTO to Domain Model (the rule's access points come from the bindings, not from the DTO)
            CreateMap<AccessRuleDTO, AccessRule>()
                .ForMember(dest => dest.SigurId, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.AccessPointIds, opt => opt.Ignore());

            CreateMap<AccessRuleBase, AccessRuleBaseDTO>();

            // Map AccessPoint Domain Model to AccessPointDTO and back
            CreateMap<AccessPoint, AccessPointDTO>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.SigurId));

            CreateMap<AccessPointDTO, AccessPoint>()
                .ForMember(dest => dest.SigurId, opt => opt.MapFrom(src => src.Id));

            CreateMap<AccessPointRuleBinding, AccessPointRuleBindingDto>();

            CreateMap<AccessPointRuleBindingDto, AccessPointRuleBinding>();
        }
    }
}
