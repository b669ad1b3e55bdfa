/*
 * AutoMapper rules between department domain models and DTOs; the domain SigurId and the DTO Id
 * are paired in both directions.
 */
using AutoMapper;
using Syberia.Integration.Sigur.API.DTO;
using Syberia.Integration.Sigur.API.DTO.Base;
using Syberia.Integration.Sigur.Domain.Models;
using Syberia.Integration.Sigur.Domain.Models.Bases;

namespace Syberia.Integration.Sigur.Application.Mappers
{
    /// <summary>
    /// AutoMapper profile for Department model conversions.
    /// </summary>
    public class DepartmentProfile : Profile
    {
        public DepartmentProfile()
        {
            CreateMap<Department, DepartmentDTO>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.SigurId));

            CreateMap<DepartmentDTO, Department>()
                .ForMember(dest => dest.SigurId, opt => opt.MapFrom(src => src.Id));

            // Id is ignored because a base model has no Sigur id, which leaves the DTO's Id at its
            // default.
            CreateMap<DepartmentBase, DepartmentDTO>()
                .ForMember(dest => dest.Id, opt => opt.Ignore());

            CreateMap<DepartmentBase, DepartmentDTOBase>();
        }
    }
}
