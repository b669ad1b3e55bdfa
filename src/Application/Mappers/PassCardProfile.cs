/*
 * Registers two-way AutoMapper conversions between pass card and card holder domain models and
 * their DTOs, plus a pair for the base pass card types. Domain-to-DTO maps copy the single stored
 * key into both DTO value fields and turn the format enum into text. DTO-to-domain maps turn that
 * text back into the enum through ParseFormatType. The card holder maps serve the nested
 * CardHolder member of the pass card maps, so all of them must live in the same mapper
 * configuration.
 */
using AutoMapper;
using Syberia.Integration.Sigur.API.DTO.Base;
using Syberia.Integration.Sigur.API.Models;
using Syberia.Integration.Sigur.Domain.Enums;
using Syberia.Integration.Sigur.Domain.Models;
using Syberia.Integration.Sigur.Domain.Models.Bases;
using Syberia.Integration.Sigur.Application;


namespace Syberia.Integration.Sigur.Application.Mappers
{
    /// <summary>
    /// AutoMapper profile for PassCard model coversions.
    /// Provides mapping configurations between domain models and API DTOs.
    /// </summary>
    public class PassCardProfile : Profile
    {
        /// <summary>
        /// Initializes a new instance of the PassCardProfile class.
        /// Configures mapping rules for PassCard domain model and DTO.
        /// </summary>
        public PassCardProfile()
        {
            // Map from Domain Model to API DTO
            CreateMap<PassCard, PassCardDTO>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.SigurId))
                .ForMember(dest => dest.IsGuest, opt => opt.MapFrom(src => src.IsGuest))
                .ForMember(dest => dest.FormattedValue, opt => opt.MapFrom(src => src.FormattedCodeKey))
                .ForMember(dest => dest.Value, opt => opt.MapFrom(src => src.FormattedCodeKey))
                .ForMember(dest => dest.FormatType, opt => opt.MapFrom(src => src.FormatType))
                .ForMember(dest => dest.EndDate, opt => opt.MapFrom(src => src.ExpirationDate))
                .ForMember(dest => dest.StartDate, opt => opt.MapFrom(src => src.StartDate))
                .ForMember(dest => dest.CardHolder, opt => opt.MapFrom(src => src.CardHolder));


            // Map from API DTO to Domain Model
            CreateMap<PassCardDTO, PassCard>()
                .ForMember(dest => dest.SigurId, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.IsGuest, opt => opt.MapFrom(src => src.IsGuest))
                .ForMember(dest => dest.FormattedCodeKey, opt => opt.MapFrom(src => src.Value))
                .ForMember(dest => dest.FormattedCodeKey, opt => opt.MapFrom(src => src.FormattedValue))
                .ForMember(dest => dest.FormatType, opt => opt.MapFrom(src => ParseFormatType(src.FormatType)))
                .ForMember(dest => dest.ExpirationDate, opt => opt.MapFrom(src => src.EndDate))
                .ForMember(dest => dest.StartDate, opt => opt.MapFrom(src => src.StartDate))
                .ForMember(dest => dest.CardHolder, opt => opt.MapFrom(src => src.CardHolder));

            // Map CardHolder Domain Model to CardHolderDTO
            CreateMap<CardHolder, CardHolderDTO>()
                .ForMember(d => d.HolderId, opt => opt.MapFrom(s => s.SigurId))
                .ForMember(d => d.Vehicle, opt => opt.MapFrom(s => s.Vehicle))
                .ForMember(d => d.Employee, opt => opt.MapFrom(s => s.Employee));

            // Reverse of the card holder map: HolderId goes back into SigurId. Vehicle and
            // Employee are copied through whatever maps the configuration holds for their types.
            CreateMap<CardHolderDTO, CardHolder>()
                .ForMember(d => d.SigurId, opt => opt.MapFrom(s => s.HolderId))
                .ForMember(d => d.Vehicle, opt => opt.MapFrom(s => s.Vehicle))
                .ForMember(d => d.Employee, opt => opt.MapFrom(s => s.Employee));

            // Base DTO to base model. The format text goes through ParseFormatType, so an
            // unrecognised string becomes Unkown instead of making the mapping throw.
            CreateMap<PassCardDTOBase, PassCardBase>()
                .ForMember(dest => dest.IsGuest, opt => opt.MapFrom(src => src.IsGuest))
                .ForMember(dest => dest.FormattedCodeKey, opt => opt.MapFrom(src => src.Value))
                .ForMember(dest => dest.FormattedCodeKey, opt => opt.MapFrom(src => src.FormattedValue))
                .ForMember(dest => dest.FormatType, opt => opt.MapFrom(src => ParseFormatType(src.FormatType)))
                .ForMember(dest => dest.CardHolder, opt => opt.MapFrom(src => src.CardHolder));

            // Name is ignored, so it keeps its default on the DTO. FormatType and FormatString
            // both get the enum member name. For example, Unkown becomes "Unkown", and
            // ParseFormatType turns that text back into Unkown.
            CreateMap<PassCardBase, PassCardDTOBase>()
                .ForMember(dest => dest.IsGuest, opt => opt.MapFrom(src => src.IsGuest))
                .ForMember(dest => dest.Name, opt => opt.Ignore())
                .ForMember(dest => dest.Value, opt => opt.MapFrom(src => src.FormattedCodeKey))
                .ForMember(dest => dest.FormattedValue, opt => opt.MapFrom(src => src.FormattedCodeKey))
                .ForMember(dest => dest.FormatType, opt => opt.MapFrom(src => src.FormatType.ToString()))
                .ForMember(dest => dest.FormatString, opt => opt.MapFrom(src => src.FormatType.ToString()))
                .ForMember(dest => dest.EndDate, opt => opt.MapFrom(src => src.ExpirationDate))
                .ForMember(dest => dest.CardHolder, opt => opt.MapFrom(src => src.CardHolder));

        }

        /// <summary>
        /// Parses format type string to enum.
        /// </summary>
        /// <param name="formatType">Format type string</param>
        /// <returns>Parsed PassCardFormatType enum</returns>
        private static PassCardFormatType ParseFormatType(string formatType)
        {
            // Null and "" return at once, before they reach Enum.TryParse.
            if (string.IsNullOrEmpty(formatType))
            {
                // Unkown is the one fallback for both missing and unrecognised text, so callers
                // cannot tell the two cases apart.
                return PassCardFormatType.Unkown;
            }

            // Passing true makes the match ignore case, so any casing of a member name parses.
            // Enum.TryParse also accepts numeric strings and comma-separated names, and it accepts
            // a number even if no member has that value.
            if (Enum.TryParse<PassCardFormatType>(formatType, true, out var result))
            {
                return result;
            }

            // Reached when TryParse fails, for example on a whitespace-only string, which
            // IsNullOrEmpty lets through.
            return PassCardFormatType.Unkown;
        }
    }
}
