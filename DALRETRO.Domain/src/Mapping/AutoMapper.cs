/*
 * An AutoMapper profile that turns catalog DTOs from the desktop SDK into domain catalog entities.
 * The constructor stores the default language, registers a string-cleaning transformer for the
 * profile's maps, then adds each catalog's maps. For currencies, units, packing views,
 * preferences, document codes, regimes and countries, the parent map fills its values collection
 * through SingleValueCollectionResolver. Each of those parent maps is paired with a second map
 * from the same DTO to the value type, which gets a new Guid, the DTO's ID as OwnerId and the
 * default language. State is ignored on every entity that declares it.
 */
using AutoMapper;
using Cat.Desktop.SDK.Dtos;
using Cat.Desktop.SDK.Dtos.Special;
using DALRETRO.Domain.Models;
using DALRETRO.Domain.Models.Catalogs;
using System;

namespace DALRETRO.Domain.Mapping
{
	public class AutoMapper : Profile
	{
		/// <summary>
		/// Read by the value-type maps at mapping time, so every value row built by this profile
		/// gets this one language, whatever the DTO holds.
		/// </summary>
		private readonly Guid _defaultLanguageId;

		public AutoMapper(MappingOptions options)
		{
			_defaultLanguageId = options.DefaultLanguageId;

			// Applies to string members mapped through this profile: null, empty or
			// whitespace-only text becomes null, anything else is trimmed, so "  USD " maps to
			// "USD" and "   " maps to null.
			ValueTransformers.Add<string>(s => string.IsNullOrWhiteSpace(s) ? null : s.Trim());

			ConfigureCurrencyMapping();
			ConfigureUnitMapping();
			ConfigurePackingViewMapping();
			ConfigurePreferenceMapping();
			ConfigureTransportMarkMapping();
			ConfigureDeliveryTermsMapping();
			ConfigureDocumentCodeMapping();
			ConfigureGtdRegimeMapping();
			ConfigureCountryMapping();
			CongfigureUnitECCMapping();
			ConfigureContainerMapping();

		}

		private void ConfigureCurrencyMapping()
		{
			// Alpha3 is taken from CodeLat and OrderView from ViewOrder; IsEnabled and State are
			// ignored, so they keep whatever value the destination object already has.
			CreateMap<CurrencyDto, Currency>()
				.ForMember(d => d.Alpha3, o => o.MapFrom(s => s.CodeLat))
				.ForMember(d => d.OrderView, o => o.MapFrom(s => s.ViewOrder))
				.ForMember(d => d.IsEnabled, o => o.Ignore())
				.ForMember(d => d.State, o => o.Ignore())
				.ForMember(d => d.CurrencyValues, o => o.MapFrom<SingleValueCollectionResolver<CurrencyDto, Currency, CurrencyValue>>())
				;

			// The ID lambda runs on every mapping, so mapping the same CurrencyDto twice yields
			// two value rows with different IDs, both pointing at the DTO's ID through OwnerId.
			CreateMap<CurrencyDto, CurrencyValue>()
				.ForMember(d => d.ID, o => o.MapFrom(_ => Guid.NewGuid()))
				.ForMember(d => d.OwnerId, o => o.MapFrom(s => s.ID))
				.ForMember(d => d.LanguageId, o => o.MapFrom(_ => _defaultLanguageId))
				.ForMember(d => d.Currency, o => o.Ignore())
				.ForMember(d => d.Language, o => o.Ignore())
				.ForMember(d => d.State, o => o.Ignore())
				;
		}

		private void ConfigureUnitMapping()
		{
			// The DTO's BeginDate and EndDate feed StartDate and StopDate; the remaining scalar
			// members are matched by name.
			CreateMap<UnitsDto, Unit>()
				.ForMember(d => d.StartDate, o => o.MapFrom(s => s.BeginDate))
				.ForMember(d => d.StopDate, o => o.MapFrom(s => s.EndDate))
				.ForMember(d => d.State, o => o.Ignore())
				.ForMember(d => d.UnitValues, o => o.MapFrom<SingleValueCollectionResolver<UnitsDto, Unit, UnitValue>>())
				;

			// The three name fields come from differently named short-name members of the DTO:
			// ShortName, Shortname_EK and ShortName2. The navigation properties Language and Unit
			// are ignored, so only the key columns OwnerId and LanguageId link the row.
			CreateMap<UnitsDto, UnitValue>()
				.ForMember(d => d.ID, o => o.MapFrom(_ => Guid.NewGuid()))
				.ForMember(d => d.OwnerId, o => o.MapFrom(s => s.ID))
				.ForMember(d => d.LanguageId, o => o.MapFrom(_ => _defaultLanguageId))
				.ForMember(d => d.DisplayName, o => o.MapFrom(s => s.ShortName))
				.ForMember(d => d.NameEk, o => o.MapFrom(s => s.Shortname_EK))
				.ForMember(d => d.NameNk, o => o.MapFrom(s => s.ShortName2))
				.ForMember(d => d.Language, o => o.Ignore())
				.ForMember(d => d.Unit, o => o.Ignore())
				.ForMember(d => d.State, o => o.Ignore())
				;
		}


		private void CongfigureUnitECCMapping()
		{
			// Every member is listed explicitly, most of them from a same-named source member.
			// Unlike Unit, BeginDate and EndDate are copied as they are, while StartDate, StopDate
			// and DisplayName are ignored and stay unset by this map. Id maps to ID here, which
			// differs only in case.
			CreateMap<UnitsEECDto, UnitEEC>()
				.ForMember(d => d.ID, o => o.MapFrom(s => s.Id))
				.ForMember(d => d.Code, o => o.MapFrom(s => s.Code))
				.ForMember(d => d.CodeGlobal, o => o.MapFrom(s => s.CodeGlobal))
				.ForMember(d => d.CodeMK00297, o => o.MapFrom(s => s.CodeMK00297))
				.ForMember(d => d.ShortNames, o => o.MapFrom(s => s.ShortNames))
				.ForMember(d => d.Name, o => o.MapFrom(s => s.Name))
				.ForMember(d => d.NameEng, o => o.MapFrom(s => s.NameEng))
				.ForMember(d => d.FormalSymbolEng, o => o.MapFrom(s => s.FormalSymbolEng))
				.ForMember(d => d.FormalSymbolRus, o => o.MapFrom(s => s.FormalSymbolRus))
				.ForMember(d => d.Note, o => o.MapFrom(s => s.Note))
				.ForMember(d => d.CategoryId, o => o.MapFrom(s => s.CategoryId))
				.ForMember(d => d.ElCopySectorAttribute, o => o.MapFrom(s => s.ElCopySectorAttribute))
				.ForMember(d => d.ShortName2Base, o => o.MapFrom(s => s.ShortName2Base))
				.ForMember(d => d.ShortName, o => o.MapFrom(s => s.ShortName))
				.ForMember(d => d.ShortName2, o => o.MapFrom(s => s.ShortName2))
				.ForMember(d => d.BeginDate, o => o.MapFrom(s => s.BeginDate))
				.ForMember(d => d.EndDate, o => o.MapFrom(s => s.EndDate))
				.ForMember(d => d.State, o => o.Ignore())
				.ForMember(d => d.DisplayName, o => o.Ignore())
				.ForMember(d => d.StartDate, o => o.Ignore())
				.ForMember(d => d.StopDate, o => o.Ignore())
				;
		}

		private void ConfigureContainerMapping()
		{
			// The three container maps copy ID, Code and their size or description members
			// directly; none of them builds a values collection.
			CreateMap<ContainerTypeDto, ContainerType>()
				.ForMember(d => d.ID, o => o.MapFrom(s => s.ID))
				.ForMember(d => d.Code, o => o.MapFrom(s => s.Code))
				.ForMember(d => d.State, o => o.Ignore())
				.ForMember(d => d.Description, o => o.MapFrom(s => s.Description))
				;
			CreateMap<ContainerLengthDto, ContainerLength>()
				.ForMember(d => d.ID, o => o.MapFrom(s => s.ID))
				.ForMember(d => d.Code, o => o.MapFrom(s => s.Code))
				.ForMember(d => d.State, o => o.Ignore())
				.ForMember(d => d.LengthMillimeters, o => o.MapFrom(s => s.LengthMillimeters))
				;
			CreateMap<ContainerHeightWidthDto, ContainerHeightWidth>()
				.ForMember(d => d.ID, o => o.MapFrom(s => s.ID))
				.ForMember(d => d.Code, o => o.MapFrom(s => s.Code))
				.ForMember(d => d.State, o => o.Ignore())
				.ForMember(d => d.HeightMillimeters, o => o.MapFrom(s => s.HeightMillimeters))
				.ForMember(d => d.WidthMillimeters, o => o.MapFrom(s => s.WidthMillimeters))
				;
		}

		private void ConfigurePackingViewMapping()
		{
			// Code comes from StrCode; the values collection is filled by the resolver, alongside
			// the PackingViewDto-to-PackingViewValue map defined next.
			CreateMap<PackingViewDto, PackingView>()
				.ForMember(d => d.Code, o => o.MapFrom(s => s.StrCode))
				.ForMember(d => d.State, o => o.Ignore())
				.ForMember(d => d.PackingViewValues, o => o.MapFrom<SingleValueCollectionResolver<PackingViewDto, PackingView, PackingViewValue>>())
				;

			CreateMap<PackingViewDto, PackingViewValue>()
				.ForMember(d => d.ID, o => o.MapFrom(_ => Guid.NewGuid()))
				.ForMember(d => d.OwnerId, o => o.MapFrom(s => s.ID))
				.ForMember(d => d.LanguageId, o => o.MapFrom(_ => _defaultLanguageId))
				.ForMember(d => d.Language, o => o.Ignore())
				.ForMember(d => d.PackingView, o => o.Ignore())
				.ForMember(d => d.State, o => o.Ignore())
				;
		}

		private void ConfigurePreferenceMapping()
		{
			// Kind is taken from the DTO's Vid member; everything else except State and the values
			// collection is matched by name.
			CreateMap<PreferenceDto, Preference>()
				.ForMember(d => d.Kind, o => o.MapFrom(s => s.Vid))
				.ForMember(d => d.State, o => o.Ignore())
				.ForMember(d => d.PreferenceValues, o => o.MapFrom<SingleValueCollectionResolver<PreferenceDto, Preference, PreferenceValue>>())
				;

			CreateMap<PreferenceDto, PreferenceValue>()
				.ForMember(d => d.ID, o => o.MapFrom(_ => Guid.NewGuid()))
				.ForMember(d => d.OwnerId, o => o.MapFrom(s => s.ID))
				.ForMember(d => d.LanguageId, o => o.MapFrom(_ => _defaultLanguageId))
				.ForMember(d => d.Language, o => o.Ignore())
				.ForMember(d => d.Preference, o => o.Ignore())
				.ForMember(d => d.State, o => o.Ignore())
				;
		}

		private void ConfigureTransportMarkMapping()
		{
			// Only State is configured; all other TransportMark members rely on AutoMapper's name
			// matching against TransportMarksDto.
			CreateMap<TransportMarksDto, TransportMark>()
				.ForMember(d => d.State, o => o.Ignore())
				;
		}

		private void ConfigureDeliveryTermsMapping()
		{
			// Lang is always set to the constant 570, whatever the source holds, and State is not
			// ignored here, unlike the other catalog maps.
			CreateMap<DeliveryTermsDto, DeliveryTerms>()
				.ForMember(d => d.Lang, o => o.MapFrom(s => 570))
				;
		}

		private void ConfigureDocumentCodeMapping()
		{
			// Maps dates as Unit does, BeginDate to StartDate and EndDate to StopDate, and fills
			// the values collection through the resolver.
			CreateMap<DocumentCodeDto, DocumentCode>()
				.ForMember(d => d.StartDate, o => o.MapFrom(s => s.BeginDate))
				.ForMember(d => d.StopDate, o => o.MapFrom(s => s.EndDate))
				.ForMember(d => d.State, o => o.Ignore())
				.ForMember(d => d.DocumentCodeValues, o => o.MapFrom<SingleValueCollectionResolver<DocumentCodeDto, DocumentCode, DocumentCodeValue>>())
				;

			CreateMap<DocumentCodeDto, DocumentCodeValue>()
				.ForMember(d => d.ID, o => o.MapFrom(_ => Guid.NewGuid()))
				.ForMember(d => d.OwnerId, o => o.MapFrom(s => s.ID))
				.ForMember(d => d.LanguageId, o => o.MapFrom(_ => _defaultLanguageId))
				.ForMember(d => d.Name, o => o.MapFrom(s => s.Name))
				.ForMember(d => d.DocumentCode, o => o.Ignore())
				.ForMember(d => d.Language, o => o.Ignore())
				.ForMember(d => d.State, o => o.Ignore())
				;
		}

		private void ConfigureGtdRegimeMapping()
		{
			// DirectCode comes from Dir; IsVisible is ignored along with State, so the map never
			// sets it.
			CreateMap<GtdRegimeDto, GtdRegime>()
				.ForMember(d => d.DirectCode, o => o.MapFrom(s => s.Dir))
				.ForMember(d => d.State, o => o.Ignore())
				.ForMember(d => d.IsVisible, o => o.Ignore())
				.ForMember(d => d.GtdRegimeValues, o => o.MapFrom<SingleValueCollectionResolver<GtdRegimeDto, GtdRegime, GtdRegimeValue>>())
				;

			CreateMap<GtdRegimeDto, GtdRegimeValue>()
				.ForMember(d => d.ID, o => o.MapFrom(_ => Guid.NewGuid()))
				.ForMember(d => d.OwnerId, o => o.MapFrom(s => s.ID))
				.ForMember(d => d.LanguageId, o => o.MapFrom(_ => _defaultLanguageId))
				.ForMember(d => d.GtdRegime, o => o.Ignore())
				.ForMember(d => d.Language, o => o.Ignore())
				.ForMember(d => d.State, o => o.Ignore())
				;
		}

		private void ConfigureCountryMapping()
		{
			// Alpha3 comes from CodeLat and Alpha2 from CodeLat2, and the validity dates are
			// renamed as for units and document codes.
			CreateMap<CountryDto, Country>()
				.ForMember(d => d.ID, o => o.MapFrom(s => s.ID))
				.ForMember(d => d.StartDate, o => o.MapFrom(s => s.BeginDate))
				.ForMember(d => d.StopDate, o => o.MapFrom(s => s.EndDate))
				.ForMember(d => d.Alpha3, o => o.MapFrom(s => s.CodeLat))
				.ForMember(d => d.Alpha2, o => o.MapFrom(s => s.CodeLat2))
				.ForMember(d => d.State, o => o.Ignore())
				.ForMember(d => d.CountryValues, o => o.MapFrom<SingleValueCollectionResolver<CountryDto, Country, CountryValue>>())
				;

			// Name is copied from Name and DisplayName from the DTO's FullName. Like the other
			// value maps, ID is new on each call and LanguageId is the profile's default language.
			CreateMap<CountryDto, CountryValue>()
				.ForMember(d => d.ID, o => o.MapFrom(_ => Guid.NewGuid()))
				.ForMember(d => d.OwnerId, o => o.MapFrom(s => s.ID))
				.ForMember(d => d.LanguageId, o => o.MapFrom(_ => _defaultLanguageId))
				.ForMember(d => d.Name, o => o.MapFrom(s => s.Name))
				.ForMember(d => d.DisplayName, o => o.MapFrom(s => s.FullName))
				.ForMember(d => d.Country, o => o.Ignore())
				.ForMember(d => d.Language, o => o.Ignore())
				.ForMember(d => d.State, o => o.Ignore())
				;
		}

	}
}
