using AutoMapper;
using Syberia.Integration.Sigur.API.Models;
using Syberia.Integration.Sigur.API.Models.Bases;
using Syberia.Integration.Sigur.Domain.Model.Base;
using Syberia.Integration.Sigur.Domain.Models;

namespace Syberia.Integration.Sigur.Application.Mappers
{
    /// <summary>
    /// AutoMapper profile for Vehicle model conversions.
    /// Provides mapping configurations between domain models and API DTOs.
    /// </summary>
    public class VehicleProfile : Profile
    {
        /// <summary>
        /// Initializes a new instance of the VehicleProfile class.
        /// Configures mapping rules for Vehicle domain model and DTO.
        /// </summary>
        public VehicleProfile()
        {
            // Map from Domain Model base to API DTO base (the domain has no description)
            CreateMap<VehicleBase, VehicleDTOBase>()
                .ForMember(dest => dest.LpNumber, opt => opt.MapFrom(src => src.lpNumber))
                .ForMember(dest => dest.DepartamentId, opt => opt.MapFrom(src => src.DepartmentId))
                .ForMember(dest => dest.DepartmentName, opt => opt.MapFrom(src => src.DepartmentName))
                .ForMember(dest => dest.Description, opt => opt.Ignore());

            // Map from Domain Model to API DTO
            CreateMap<Vehicle, VehicleDTO>()
                .IncludeBase<VehicleBase, VehicleDTOBase>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.SigurId));

            // Map from API DTO to Domain Model
            CreateMap<VehicleDTO, Vehicle>()
                .ForMember(dest => dest.SigurId, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.lpNumber, opt => opt.MapFrom(src => src.LpNumber))
                .ForMember(dest => dest.DepartmentId, opt => opt.MapFrom(src => src.DepartamentId))
                .ForMember(dest => dest.DepartmentName, opt => opt.MapFrom(src => src.DepartmentName));
        }
    }
}
