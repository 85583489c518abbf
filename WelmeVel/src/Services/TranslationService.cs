/*
 * Supplies localized text for the app: strings by key, a display name for the current language,
 * and a table of country names keyed by two-letter code. The constructor resolves ILocalize from
 * the SimpleIoc default container and reads the current culture from it once. It then opens a
 * ResourceManager on the RESOURCE_ID resources in the assembly that defines the running
 * Xamarin.Forms Application subclass. So both the container registration and Application.Current
 * must exist before construction. GetAppLanguage routes three languages through Translate, while
 * GetCountryList reads the Country resource properties directly.
 */
using System.Resources;
using Vienna.Core.Services;
using WelmeVel.Localization.Resx;
using System.Collections.Generic;
using WelmeVel.Localization.Resx.Countries;
using Xamarin.Forms;
using System.Reflection;
using GalaSoft.MvvmLight.Ioc;
using MELTAZA.LANLEBEX.StandardControls.Localization;
using System.Globalization;
using WelmeVel.Core.Services;
using WelmeVel.Core.Services.Interfaces;

namespace WelmeVel.Services
{
	/// <summary>
	/// Implements both interfaces, so the same lookup state backs key translation and the language
	/// queries.
	/// </summary>
	public class TranslationService : ITranslationService, IAppLanguageService
	{
		/// <summary>
		/// Base name of the neutral resources; ResourceManager adds culture suffixes itself when
		/// looking for satellite resources, so this name carries no culture or file extension.
		/// </summary>
		public const string RESOURCE_ID = "WelmeVel.Localization.Resx.Myonic";

		/// <summary>
		/// Used both for the override hook in Translate and for the language code read by
		/// GetAppLanguage.
		/// </summary>
		readonly ILocalize localize;
		/// <summary>
		/// Captured once in the constructor and used by every Translate call, so a culture change
		/// after construction is not seen by lookups, unlike CurrentLanguage, which asks the
		/// container on each read.
		/// </summary>
		readonly CultureInfo culture;
		readonly ResourceManager resourceManager;

		//ISO 639-1 language codes (2-letter): http://www.loc.gov/standards/iso639-2/php/code_list.php
		const string DANISH_ISO_CODE = "da";
		const string FINNISH_ISO_CODE = "fi";
		/// <summary>
		/// Bokmål code, so a device reporting the macro code "no" does not match this case and goes
		/// to the default branch of GetAppLanguage.
		/// </summary>
		const string NORWEGIAN_ISO_CODE = "nb";


		/// <summary>
		/// Order matters: culture comes from localize, so localize must be assigned first. The
		/// assembly comes from the runtime type of Application.Current, so constructing this before
		/// the Application instance exists throws a NullReferenceException.
		/// </summary>
		public TranslationService ()
		{
			localize = SimpleIoc.Default.GetInstance<ILocalize>();
			culture = localize.GetCurrentCultureInfo();
			resourceManager = new ResourceManager(RESOURCE_ID, Application.Current.GetType().GetTypeInfo().Assembly);
		}

		/// <summary>
		/// Matches the raw code exactly and case-sensitively, so "da" yields Translate("danish")
		/// while "da-DK" or "DA" falls to the default caption lookup. A null code also reaches the
		/// default branch, since a string switch on null matches no case.
		/// </summary>
		public string GetAppLanguage()
		{
			//
			// Microsoft .NET normally returns a long name "Dansk (Danmark)" for "da"
			// so we use this workaround to return a simple name

			switch (localize.Language)
			{
				case (DANISH_ISO_CODE):
					return Translate("danish");
				case (FINNISH_ISO_CODE):
					return Translate("finnish");
				case (NORWEGIAN_ISO_CODE):
					return Translate("norwegian");
				default:
					return localize.Language_GetCaptionByISOCode(localize.Language);
			}
		}
			
		/// <summary>
		/// Lookup order is the override hook, then the resource manager; a null or empty key
		/// returns an empty string without consulting either.
		/// </summary>
		public string Translate (string textItemId)
		{
			if (string.IsNullOrEmpty(textItemId))
				return string.Empty;

			// Seeded empty because it is passed by ref; when the hook returns true, whatever it
			// wrote is returned as is.
			string value = string.Empty;

			//First try to see if there's an overridden translation first
			if (localize != null && localize.OnOverridableTanslationQueried(textItemId, ref value))
				return value;

			if (resourceManager == null)
			{
				return string.Empty;
			}

			// GetString walks from the captured culture through its parent cultures to the neutral
			// resources and returns null only when no level has the key. That null becomes the key
			// in brackets, e.g. a missing "danish" comes back as "[danish]", so gaps show on
			// screen rather than as blank text.
			value = resourceManager.GetString (textItemId, culture);
			if (value == null)
				value = "[" + textItemId + "]";

			return value;
		}

		/// <summary>
		/// Resolves ILocalize anew on every read instead of using the stored field; the
		/// null-conditional yields null when the container returns no instance.
		/// </summary>
		public string CurrentLanguage
		{
			get
			{
				return SimpleIoc.Default.GetInstance<ILocalize>()?.Language;
			}
		}

		/// <summary>
		/// Builds a new dictionary on each call, with names read from the Country resource
		/// properties at call time rather than through Translate, so neither the override hook nor
		/// the captured culture applies. Dictionary enumeration order is not guaranteed, so a
		/// caller showing a sorted list must sort it.
		/// </summary>
		public Dictionary<string, string> GetCountryList()
		{
			// The index initializer assigns through the indexer, so a repeated key would replace
			// the earlier entry instead of throwing.
			Dictionary<string, string> alpha2Code_Name = new Dictionary<string, string>
			{
				["AF"] = Country.country_AF,
				["AL"] = Country.country_AL,
				["DZ"] = Country.country_DZ,
				["AS"] = Country.country_AS,
				["AD"] = Country.country_AD,
				["AO"] = Country.country_AO,
				["AI"] = Country.country_AI,
				["AQ"] = Country.country_AQ,
				["AG"] = Country.country_AG,
				["AR"] = Country.country_AR,
				["AM"] = Country.country_AM,
				["AW"] = Country.country_AW,
				["AU"] = Country.country_AU,
				["AT"] = Country.country_AT,
				["AZ"] = Country.country_AZ,
				["BS"] = Country.country_BS,
				["BH"] = Country.country_BH,
				["BD"] = Country.country_BD,
				["BB"] = Country.country_BB,
				["BY"] = Country.country_BY,
				["BE"] = Country.country_BE,
				["BZ"] = Country.country_BZ,
				["BJ"] = Country.country_BJ,
				["BM"] = Country.country_BM,
				["BT"] = Country.country_BT,
				["BO"] = Country.country_BO,
				["BA"] = Country.country_BA,
				["BW"] = Country.country_BW,
				["BR"] = Country.country_BR,
				["IO"] = Country.country_IO,
				["VG"] = Country.country_VG,
				["BN"] = Country.country_BN,
				["BG"] = Country.country_BG,
				["BF"] = Country.country_BF,
				["BI"] = Country.country_BI,
				["KH"] = Country.country_KH,
				["CM"] = Country.country_CM,
				["CA"] = Country.country_CA,
				["CV"] = Country.country_CV,
				["KY"] = Country.country_KY,
				["CF"] = Country.country_CF,
				["TD"] = Country.country_TD,
				["CL"] = Country.country_CL,
				["CN"] = Country.country_CN,
				["CX"] = Country.country_CX,
				["CC"] = Country.country_CC,
				["CO"] = Country.country_CO,
				["KM"] = Country.country_KM,
				["CK"] = Country.country_CK,
				["CR"] = Country.country_CR,
				["HR"] = Country.country_HR,
				["CU"] = Country.country_CU,
				["CW"] = Country.country_CW,
				["CY"] = Country.country_CY,
				["CZ"] = Country.country_CZ,
				["CD"] = Country.country_CD,
				["DK"] = Country.country_DK,
				["DJ"] = Country.country_DJ,
				["DM"] = Country.country_DM,
				["DO"] = Country.country_DO,
				["TL"] = Country.country_TL,
				["EC"] = Country.country_EC,
				["EG"] = Country.country_EG,
				["SV"] = Country.country_SV,
				["GQ"] = Country.country_GQ,
				["ER"] = Country.country_ER,
				["EE"] = Country.country_EE,
				["ET"] = Country.country_ET,
				["FK"] = Country.country_FK,
				["FO"] = Country.country_FO,
				["FJ"] = Country.country_FJ,
				["FI"] = Country.country_FI,
				["FR"] = Country.country_FR,
				["PF"] = Country.country_PF,
				["GA"] = Country.country_GA,
				["GM"] = Country.country_GM,
				["GE"] = Country.country_GE,
				["DE"] = Country.country_DE,
				["GH"] = Country.country_GH,
				["GI"] = Country.country_GI,
				["GR"] = Country.country_GR,
				["GL"] = Country.country_GL,
				["GD"] = Country.country_GD,
				["GU"] = Country.country_GU,
				["GT"] = Country.country_GT,
				["GG"] = Country.country_GG,
				["GN"] = Country.country_GN,
				["GW"] = Country.country_GW,
				["GY"] = Country.country_GY,
				["HT"] = Country.country_HT,
				["HN"] = Country.country_HN,
				["HK"] = Country.country_HK,
				["HU"] = Country.country_HU,
				["IS"] = Country.country_IS,
				["IN"] = Country.country_IN,
				["ID"] = Country.country_ID,
				["IR"] = Country.country_IR,
				["IQ"] = Country.country_IQ,
				["IE"] = Country.country_IE,
				["IM"] = Country.country_IM,
				["IL"] = Country.country_IL,
				["IT"] = Country.country_IT,
				["CI"] = Country.country_CI,
				["JM"] = Country.country_JM,
				["JP"] = Country.country_JP,
				["JE"] = Country.country_JE,
				["JO"] = Country.country_JO,
				["KZ"] = Country.country_KZ,
				["KE"] = Country.country_KE,
				["KI"] = Country.country_KI,
				["XK"] = Country.country_XK,
				["KW"] = Country.country_KW,
				["KG"] = Country.country_KG,
				["LA"] = Country.country_LA,
				["LV"] = Country.country_LV,
				["LB"] = Country.country_LB,
				["LS"] = Country.country_LS,
				["LR"] = Country.country_LR,
				["LY"] = Country.country_LY,
				["LI"] = Country.country_LI,
				["LT"] = Country.country_LT,
				["LU"] = Country.country_LU,
				["MO"] = Country.country_MO,
				["MK"] = Country.country_MK,
				["MG"] = Country.country_MG,
				["MW"] = Country.country_MW,
				["MY"] = Country.country_MY,
				["MV"] = Country.country_MV,
				["ML"] = Country.country_ML,
				["MT"] = Country.country_MT,
				["MH"] = Country.country_MH,
				["MR"] = Country.country_MR,
				["MU"] = Country.country_MU,
				["YT"] = Country.country_YT,
				["MX"] = Country.country_MX,
				["FM"] = Country.country_FM,
				["MD"] = Country.country_MD,
				["MC"] = Country.country_MC,
				["MN"] = Country.country_MN,
				["ME"] = Country.country_ME,
				["MS"] = Country.country_MS,
				["MA"] = Country.country_MA,
				["MZ"] = Country.country_MZ,
				["MM"] = Country.country_MM,
				["NA"] = Country.country_NA,
				["NR"] = Country.country_NR,
				["NP"] = Country.country_NP,
				["NL"] = Country.country_NL,
				["AN"] = Country.country_AN,
				["NC"] = Country.country_NC,
				["NZ"] = Country.country_NZ,
				["NI"] = Country.country_NI,
				["NE"] = Country.country_NE,
				["NG"] = Country.country_NG,
				["NU"] = Country.country_NU,
				["KP"] = Country.country_KP,
				["MP"] = Country.country_MP,
				["NO"] = Country.country_NO,
				["OM"] = Country.country_OM,
				["PK"] = Country.country_PK,
				["PW"] = Country.country_PW,
				["PS"] = Country.country_PS,
				["PA"] = Country.country_PA,
				["PG"] = Country.country_PG,
				["PY"] = Country.country_PY,
				["PE"] = Country.country_PE,
				["PH"] = Country.country_PH,
				["PN"] = Country.country_PN,
				["PL"] = Country.country_PL,
				["PT"] = Country.country_PT,
				["PR"] = Country.country_PR,
				["QA"] = Country.country_QA,
				["CG"] = Country.country_CG,
				["RE"] = Country.country_RE,
				["RO"] = Country.country_RO,
				["RU"] = Country.country_RU,
				["RW"] = Country.country_RW,
				["BL"] = Country.country_BL,
				["SH"] = Country.country_SH,
				["KN"] = Country.country_KN,
				["LC"] = Country.country_LC,
				["MF"] = Country.country_MF,
				["PM"] = Country.country_PM,
				["VC"] = Country.country_VC,
				["WS"] = Country.country_WS,
				["SM"] = Country.country_SM,
				["ST"] = Country.country_ST,
				["SA"] = Country.country_SA,
				["SN"] = Country.country_SN,
				["RS"] = Country.country_RS,
				["SC"] = Country.country_SC,
				["SL"] = Country.country_SL,
				["SG"] = Country.country_SG,
				["SX"] = Country.country_SX,
				["SK"] = Country.country_SK,
				["SI"] = Country.country_SI,
				["SB"] = Country.country_SB,
				["SO"] = Country.country_SO,
				["ZA"] = Country.country_ZA,
				["KR"] = Country.country_KR,
				["SS"] = Country.country_SS,
				["ES"] = Country.country_ES,
				["LK"] = Country.country_LK,
				["SD"] = Country.country_SD,
				["SR"] = Country.country_SR,
				["SJ"] = Country.country_SJ,
				["SZ"] = Country.country_SZ,
				["SE"] = Country.country_SE,
				["CH"] = Country.country_CH,
				["SY"] = Country.country_SY,
				["TW"] = Country.country_TW,
				["TJ"] = Country.country_TJ,
				["TZ"] = Country.country_TZ,
				["TH"] = Country.country_TH,
				["TG"] = Country.country_TG,
				["TK"] = Country.country_TK,
				["TO"] = Country.country_TO,
				["TT"] = Country.country_TT,
				["TN"] = Country.country_TN,
				["TR"] = Country.country_TR,
				["TM"] = Country.country_TM,
				["TC"] = Country.country_TC,
				["TV"] = Country.country_TV,
				["VI"] = Country.country_VI,
				["UG"] = Country.country_UG,
				["UA"] = Country.country_UA,
				["AE"] = Country.country_AE,
				["GB"] = Country.country_GB,
				["US"] = Country.country_US,
				["UY"] = Country.country_UY,
				["UZ"] = Country.country_UZ,
				["VU"] = Country.country_VU,
				["VA"] = Country.country_VA,
				["VE"] = Country.country_VE,
				["VN"] = Country.country_VN,
				["WF"] = Country.country_WF,
				["EH"] = Country.country_EH,
				["YE"] = Country.country_YE,
				["ZM"] = Country.country_ZM,
				["ZW"] = Country.country_ZW,

			};

			// Each caller gets its own instance, so changing the returned dictionary does not
			// affect later calls.
			return alpha2Code_Name;
		}

	}
}
