/*
 * AutoMapper rules for employees and positions. In each pair the domain SigurId maps to the DTO Id
 * and back, while the base models map to DTO bases by matching property names.
 */
using AutoMapper;
using Syberia.Integration.Sigur.Domain.Model;

namespace Syberia.Integration.Sigur.Application.Mappers
{
    /// <summary>
    /// AutoMapper profile for Employee and Position model conversions.
    /// </summary>
    public class EmployeeProfile : Profile
    {
        public EmployeeProfile()
        {
            CreateMap<Employee, EmployeeDTO>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.SigurId));

            CreateMap<EmployeeDTO, Employee>()
                .ForMember(dest => dest.SigurId, opt => opt.MapFrom(src => src.Id));

            // The base types carry no SigurId, so no id mapping is configured for them.
            CreateMap<EmployeeBase, EmployeeDTOBase>();

            CreateMap<Position, PositionDto>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.SigurId));

            CreateMap<PositionDto, Position>()
                .ForMember(dest => dest.SigurId, opt => opt.MapFrom(src => src.Id));

            CreateMap<PositionBase, PositionDTOBase>();
        }
    }
}
