/*
 * Declares the shared enumerations for cow event results, cow and device states, fertility and
 * alert statuses, languages, modules, sort columns, permissions, sync status and settings codes.
 * Many members carry a LocalizedDescription attribute that pairs the Translations resource type
 * with a key, so display text can come from resources instead of the member name; a few use a
 * fixed Description string. CowEventResult and Permissions are routed through
 * TolerantStringEnumConverter for Newtonsoft JSON, each naming its own fallback member. Every enum
 * except Language and Modules gives explicit numbers, so reordering those members does not change
 * the stored or sent values.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using System.Runtime.Serialization;

using BradaRio.Utilities;
using BradaRio.Translations;
using BradaRio.JsonConverters;

namespace BradaRio.Enums
{
    /// <summary>
    /// Newtonsoft handles this enum through TolerantStringEnumConverter, and the next attribute
    /// gives it Unknown as the default value; Unknown is also 0, the value default(CowEventResult)
    /// holds.
    /// </summary>
    [JsonConverter(typeof(TolerantStringEnumConverter))]
    [TolerantStringEnumConvertDefaultValue(Unknown)]
    public enum CowEventResult
    {
        /// <summary>
        /// Each key here is CowEventResult_ followed by the member name, so adding a member means
        /// adding its key to the Translations resources.
        /// </summary>
        [LocalizedDescription(typeof(Translations.Translations), "CowEventResult_Unknown")]
        Unknown = 0,

        /// <summary>
        /// None (1) is a separate value from Unknown (0), which is both the zero value and the
        /// converter fallback.
        /// </summary>
        [LocalizedDescription(typeof(Translations.Translations), "CowEventResult_None")]
        None = 1,

        [LocalizedDescription(typeof(Translations.Translations), "CowEventResult_Negative")]
        Negative = 2,

        [LocalizedDescription(typeof(Translations.Translations), "CowEventResult_Positive")]
        Positive = 3,

        [LocalizedDescription(typeof(Translations.Translations), "CowEventResult_Doubt")]
        Doubt = 4,
    }

    /// <summary>
    /// CowStatus has no attributes, so any display or serialized form comes straight from the
    /// member names or the numbers 0 to 3.
    /// </summary>
    public enum CowStatus
    {
        Onbekend = 0,
        Actief = 1,
        Verwijderd = 2,
        Fout = 3
    }

    /// <summary>
    /// DeviceStatus numbers Unknown, Active and Removed as 0, 1 and 2; it is a distinct type from
    /// CowStatus, so comparing the two needs a cast.
    /// </summary>
    public enum DeviceStatus
    {
        Unknown = 0,
        Active = 1,
        Removed = 2
    }

    /// <summary>
    /// DeviceType starts at 1 and names no 0 member, so an unset field, default(DeviceType), holds
    /// 0 and matches none of the four members.
    /// </summary>
    public enum DeviceType
    {
        /// <summary>
        /// Description supplies fixed, untranslated text; for SensOor it is "Sensor", unlike the
        /// member name, while the other three repeat their names.
        /// </summary>
        [Description("Sensor")]
        SensOor = 1,
        [Description("Router")]
        Router = 2,
        [Description("Coordinator")]
        Coordinator = 3,
        [Description("PC")]
        PC = 4
    }

    /// <summary>
    /// None (0) is the zero value and carries a Description of a single space instead of a
    /// translation key; members 1 to 11 each use FertilityInsightsStatus_ plus their name as key.
    /// </summary>
    public enum FertilityInsightsStatus
    {
        [Description(" ")]
        None = 0,

        [LocalizedDescription(typeof(Translations.Translations), "FertilityInsightsStatus_Anestrus")]
        Anestrus = 1,

        [LocalizedDescription(typeof(Translations.Translations), "FertilityInsightsStatus_Cycling")]
        Cycling = 2,

        [LocalizedDescription(typeof(Translations.Translations), "FertilityInsightsStatus_InseminationWithoutSuccess")]
        InseminationWithoutSuccess = 3,

        [LocalizedDescription(typeof(Translations.Translations), "FertilityInsightsStatus_InseminationWithoutHeatalert")]
        InseminationWithoutHeatalert = 4,

        [LocalizedDescription(typeof(Translations.Translations), "FertilityInsightsStatus_IrregularHeats")]
        IrregularHeats = 5,

        [LocalizedDescription(typeof(Translations.Translations), "FertilityInsightsStatus_NonCycling")]
        NonCycling = 6,

        [LocalizedDescription(typeof(Translations.Translations), "FertilityInsightsStatus_NotEnoughData")]
        NotEnoughData = 7,

        [LocalizedDescription(typeof(Translations.Translations), "FertilityInsightsStatus_Pregnant")]
        Pregnant = 8,

        [LocalizedDescription(typeof(Translations.Translations), "FertilityInsightsStatus_PregnantProbability")]
        PregnantProbability = 9,

        [LocalizedDescription(typeof(Translations.Translations), "FertilityInsightsStatus_PregnantProbabilityLow")]
        PregnantProbabilityLow = 10,

        [LocalizedDescription(typeof(Translations.Translations), "FertilityInsightsStatus_SuspectedForAbortion")]
        SuspectedForAbortion = 11
    }

    /// <summary>
    /// As in FertilityInsightsStatus, None (0) gets a single-space Description and the other
    /// members take FertilityStatus_ plus their name as key.
    /// </summary>
    public enum FertilityStatus
    {
        [Description(" ")]
        None = 0,

        [LocalizedDescription(typeof(Translations.Translations), "FertilityStatus_Calving")]
        Calving = 1,

        [LocalizedDescription(typeof(Translations.Translations), "FertilityStatus_UterusClearTest")]
        UterusClearTest = 2,

        [LocalizedDescription(typeof(Translations.Translations), "FertilityStatus_NoBreed")]
        NoBreed = 3,

        [LocalizedDescription(typeof(Translations.Translations), "FertilityStatus_Mating")]
        Mating = 4,

        [LocalizedDescription(typeof(Translations.Translations), "FertilityStatus_PregnancyTest")]
        PregnancyTest = 5,

        [LocalizedDescription(typeof(Translations.Translations), "FertilityStatus_DryOff")]
        DryOff = 6,

        [LocalizedDescription(typeof(Translations.Translations), "FertilityStatus_EmbryoImplantation")]
        EmbryoImplantation = 7,

        [LocalizedDescription(typeof(Translations.Translations), "FertilityStatus_EmbryoFlushing")]
        EmbryoFlushing = 8,

        [LocalizedDescription(typeof(Translations.Translations), "FertilityStatus_Heat")]
        Heat = 9,

        [LocalizedDescription(typeof(Translations.Translations), "FertilityStatus_Abortion")]
        Abortion = 10,

        /// <summary>
        /// These three test results are numbered Doubt 11, Negative 12, Positive 13, while
        /// CowEventResult has Negative 2, Positive 3, Doubt 4, so mapping between the two enums
        /// cannot use a fixed offset and must go member by member.
        /// </summary>
        [LocalizedDescription(typeof(Translations.Translations), "FertilityStatus_PregnancyTest_Doubt")]
        PregnancyTest_Doubt = 11,

        [LocalizedDescription(typeof(Translations.Translations), "FertilityStatus_PregnancyTest_Negative")]
        PregnancyTest_Negative = 12,

        [LocalizedDescription(typeof(Translations.Translations), "FertilityStatus_PregnancyTest_Positive")]
        PregnancyTest_Positive = 13,

        /// <summary>
        /// This member has no translation key; its EnumMember value sets the serialized name
        /// "PregnancyTest_" in place of the member name for serializers that honor that attribute.
        /// </summary>
        [EnumMember(Value = "PregnancyTest_")]
        PregnancyTest_WithoutResuls = 14,
    }

    /// <summary>
    /// GroupAlertsLevel carries no attributes; its values run from Unknown 0 to Preliminary 7 with
    /// no gaps.
    /// </summary>
    public enum GroupAlertsLevel
    {
        Unknown = 0,
        Healthy = 1,
        Suspicious = 2,
        HeatStress = 3,
        ZeroEvent = 4,
        Stressed = 5,
        Sick = 6,
        Preliminary = 7,
    }

    /// <summary>
    /// Values run from 0 to 5, and keys follow GroupAlertType_ plus a name, except Unknown, which
    /// uses the plain key "Unknown".
    /// </summary>
    public enum GroupAlertsType
    {
        [LocalizedDescription(typeof(Translations.Translations), "Unknown")]
        Unknown = 0,

        [LocalizedDescription(typeof(Translations.Translations), "GroupAlertType_HeatStress")]
        HeatStress = 1,

        [LocalizedDescription(typeof(Translations.Translations), "GroupAlertType_ZeroEvent")]
        ZeroEvent = 2,

        /// <summary>
        /// IncreasedActivity (3) and GroupStress_v2 (4) use the same key, so both show the same
        /// translated text and cannot be told apart by their description.
        /// </summary>
        [LocalizedDescription(typeof(Translations.Translations), "GroupAlertType_GroupStress_v2")]
        IncreasedActivity = 3,

        [LocalizedDescription(typeof(Translations.Translations), "GroupAlertType_GroupStress_v2")]
        GroupStress_v2 = 4,

        [LocalizedDescription(typeof(Translations.Translations), "GroupAlertType_IncreasedInactivity")]
        IncreasedInactivity = 5,
    }

    /// <summary>
    /// No explicit values: Nederlands is 0 and Deutsch is 1, and inserting a member above either
    /// would renumber it.
    /// </summary>
    public enum Language
    {
        Nederlands,
        Deutsch
    }

    /// <summary>
    /// Numbers follow declaration order, from Vruchtbaarheid 0 to BradaRioApi 9; inserting or
    /// moving a member shifts every value after it.
    /// </summary>
    public enum Modules
    {
        Vruchtbaarheid,
        Gezondheid,
        Voeding,
        Invoer,
        Koppelen,
        App,
        SysteemInfo,
        FindMyCow,
        Analyse,
        BradaRioApi
    }

    /// <summary>
    /// Sort columns for the overview table, numbered 0 to 13, each labelled through a translation
    /// key.
    /// </summary>
    public enum OrderColumn
    {
        //OverviewTable
        [LocalizedDescription(typeof(Translations.Translations), "Label_AnimalNumber")]
        AnimalNr = 0,

        [LocalizedDescription(typeof(Translations.Translations), "Name")]
        Name = 1,

        [LocalizedDescription(typeof(Translations.Translations), "Group")]
        Group = 2,

        [LocalizedDescription(typeof(Translations.Translations), "LastAlertDate")]
        LastAlertDate = 3,

        [LocalizedDescription(typeof(Translations.Translations), "FertilityStatus")]
        FertilityStatus = 4,

        [LocalizedDescription(typeof(Translations.Translations), "DaysInMilkingAbbreviation")]
        DaysInMilk = 5,

        [LocalizedDescription(typeof(Translations.Translations), "Label_DateOfBirth")]
        DateOfBirth = 6,

        [LocalizedDescription(typeof(Translations.Translations), "Label_DateLastFertilityEvent")]
        DateLastFertilityEvent = 7,

        [LocalizedDescription(typeof(Translations.Translations), "Label_LastHeatDate")]
        LastHeatDate = 8,

        [LocalizedDescription(typeof(Translations.Translations), "Label_LastCalvingDate")]
        LastCalvingDate = 9,

        [LocalizedDescription(typeof(Translations.Translations), "Label_PregnancyDate")]
        PregnancyDate = 10,

        [LocalizedDescription(typeof(Translations.Translations), "Label_LastInseminationDate")]
        InseminationDate = 11,

        /// <summary>
        /// HealthLevel and HeatLevel are labelled with the keys HealthAlerts and HeatAlerts, not
        /// with level names.
        /// </summary>
        [LocalizedDescription(typeof(Translations.Translations), "HealthAlerts")]
        HealthLevel = 12,

        [LocalizedDescription(typeof(Translations.Translations), "HeatAlerts")]
        HeatLevel = 13
    }

    /// <summary>
    /// LastAlertDate is 0 and Group is 1 here, while in OrderColumn Group is 2 and LastAlertDate is
    /// 3, so a value of one sort enum cannot be cast to the other by number.
    /// </summary>
    public enum OrderColumnGroupAlerts
    {
        [LocalizedDescription(typeof(Translations.Translations), "LastAlertDate")]
        LastAlertDate = 0,

        [LocalizedDescription(typeof(Translations.Translations), "Group")]
        Group = 1
    }

    /// <summary>
    /// AnimalNr is 1 here but 0 in OrderColumn, though both use the Label_AnimalNumber key.
    /// </summary>
    public enum OrderColumnRemovedAlerts
    {
        [LocalizedDescription(typeof(Translations.Translations), "Sort_DateCreated")]
        DateCreated = 0,

        [LocalizedDescription(typeof(Translations.Translations), "Label_AnimalNumber")]
        AnimalNr = 1,

        [LocalizedDescription(typeof(Translations.Translations), "Sort_SnoozeEnd")]
        SnoozeEnd = 2
    }

    /// <summary>
    /// Like CowEventResult, this enum goes through TolerantStringEnumConverter, with
    /// UnknownPermission (0) given as the default value.
    /// </summary>
    [JsonConverter(typeof(TolerantStringEnumConverter))]
    [TolerantStringEnumConvertDefaultValue(UnknownPermission)]
    public enum Permissions
    {
        /// <summary>
        /// Values run from 0 to 48 with no gaps, and only UnknownPermission sits at 0, the value of
        /// an unset field.
        /// </summary>
        UnknownPermission = 0,
        KoeOverzichtTochtAttenties = 1,
        KoeOverzichtGezondheidAttenties = 2,
        KoeOverzichtTemperatuur = 3,
        KoeOverzichtHerkauwMinuten = 4,
        KoeDetailsWijzigKoe = 5,
        KoeDetailsTemperatuur = 6,
        KoeDetailsGebeurtenissen = 7,
        KoeDetailsNieuweGebeurtenis = 8,
        KoeDetailsWijzigGebeurtenis = 9,
        KoeDetailsGedrag = 10,
        KoeDetailsActiviteit = 11,
        KoeDetailsBronTemperatuur = 12,
        KoeDetailsBronActiviteit = 13,
        KoeDetailsTransitiePeriode = 14,
        KoeDetailsNutrition = 15,
        InvoerKoe = 16,
        GroepenBeheer = 17,
        VoedingGroepsoverzicht = 18,
        VoedingGedragRondomGebeurtenis = 19,
        Systeeminformatie = 20,
        GebruikersInstellingenVrienden = 21,
        GebruikersInstellingenStatusKoe = 22,
        GebruikersInstellingenOvernemen = 23,
        Koppelen = 24,
        Ontkoppelen = 25,
        SupportOverzichten = 26,
        ProcessingLog = 27,
        AppWebservice = 28,
        GrafiekenDataInzien = 29,
        WijzigBedrijf = 30,
        BedrijfsInstellingenBeheer = 31,
        GroepGebeurtenissenBeheer = 32,
        GroepGebeurtenissenTonen = 33,
        DealerOverzicht = 34,
        DealerMedewerkerBeheer = 35,
        ResourceOverzicht = 36,
        UserGridSettingsOverzicht = 37,
        Analyse = 38,
        FindMyCow = 39,
        FertilityInsights = 40,
        ApiRead = 41,
        ApiWrite = 42,
        ApiGetCompanies = 43,
        Otap = 44,
        BradaRioBerichtenBeheer = 45,
        VoedingTransitieAttenties = 46,
        VoedingGroepAttenties = 47,
        SnoozeAlerts = 48,
    }

    /// <summary>
    /// None is the zero value; Ok, Latency and NoCommunication follow as 1, 2 and 3.
    /// </summary>
    public enum SensorSyncStatus
    {
        None = 0,

        Ok = 1,

        Latency = 2,
        NoCommunication = 3
    }

    /// <summary>
    /// Category codes are sparse and have no 0 member. Enum.GetValues lists them by value, so
    /// CowMgr (100) and CowDataImport (120), though declared last, come after DetectionValue (26)
    /// and before NoHealthAlert (700).
    /// </summary>
    public enum SettingsCategories
    {
        DataInterface = 1,

        Alert = 25,

        DetectionValue = 26,

        NoHealthAlert = 700,
        Otap = 800,
        FertilityInsights = 900,
        FindMyCow = 1000,
        GroupAlerts = 1100,
        CowAlerts = 1101,
        Nutrition = 1200,
        TransitionAlerts = 1300,

        //Cow mgr settings prefix 1xx
        CowMgr = 100,
        /// <summary>
        /// CowDataImport is 120, inside the 1xx range named in the comment above CowMgr.
        /// </summary>
        CowDataImport = 120
    }

    /// <summary>
    /// Settings codes are explicit, sparse numbers grouped into ranges by the prefix comments, and
    /// none is 0. The members from 6000 upward carry translation keys for their labels, except
    /// ChartRuminationOffset, ChartRuminationMultiplier and EnableOtap; every member below 6000 has
    /// none.
    /// </summary>
    public enum SettingsTypes
    {
        /// <summary>
        /// Codes 1, 2 and 3 each name a last-modified-date setting, one per pairing given in the
        /// member names.
        /// </summary>
        SF2CM_LastModifiedDate = 1,

        SF2EOL_LastModifiedDate = 2,

        EOL2SF_LastModifiedDate = 3,
        TijdsInterval = 20,

        /// <summary>
        /// Detection switches are numbered 31 to 33, and the reference-day and hour counts below
        /// reuse the same last digits (41, 42 and 51, 52, 54).
        /// </summary>
        TochtDetectieEnabled = 31,
        ZiekNietActiefRelatiefDetectieEnabled = 32,
        ZiekNietActiefAbsoluutDetectieEnabled = 33,

        AantalRefDagenTocht = 41,
        AantalRefDagenZiekNietActiefRelatief = 42,

        AantalUrenTocht = 51,
        AantalUrenZiekNietActiefRelatief = 52,
        AantalUrenZiekNietActiefAbsoluut = 54,

        HerhaalPeriodeAttTocht = 100,
        HerhaalPeriodeAttZiek = 110,

        /// <summary>
        /// Threshold codes come in pairs, with each plain threshold followed by its Verdacht
        /// variant one number higher, for example 203 and 204.
        /// </summary>
        GrensTochtMelk = 203,
        GrensTochtVerdachtMelk = 204,
        GrensTochtJong = 205,
        GrensTochtVerdachtJong = 206,

        GrensZiekNietActiefRelatief = 211,
        GrensZiekNietActiefRelatiefVerdacht = 212,
        GrensZiekNietActiefAbsoluut = 213,
        GrensZiekNietActiefAbsoluutVerdacht = 214,

        CorrectieReferentieWaardeTochtLaag = 300,
        CorrectieReferentieWaardeTochtHoog = 301,

        GrensTeWeinigData = 510,

        //Alert Settings prefix 60
        ExpirationPeriod = 600,
        /// <summary>
        /// ExpirationPeriod (600) and ExpirationLatestAttention (601) sit under the prefix 60
        /// comment, while DelayTime (700) and GrensAantalMetingen (710) continue into the 7xx
        /// range.
        /// </summary>
        ExpirationLatestAttention = 601,
        DelayTime = 700,

        GrensAantalMetingen = 710,

        //CowDataDetection settings prefix 10
        DiffAcc_Ondergrens = 1000,
        /// <summary>
        /// Each Ondergrens code is followed by its Bovengrens code 10 higher: 1000 and 1010, 1200
        /// and 1210, 1500 and 1510.
        /// </summary>
        DiffAcc_Bovengrens = 1010,
        IqrAcc_Ondergrens = 1200,
        IqrAcc_Bovengrens = 1210,
        Temp_Ondergrens = 1500,
        Temp_Bovengrens = 1510,


        //Cow Mgr settings prefix 30
        MaxOverdueProcessor = 3000,
        /// <summary>
        /// Monitoring limits use step-10 codes from 3000, and the sync limits below start at 4000
        /// with steps of 5 (4005, 4010).
        /// </summary>
        MaxDurationJob = 3010,
        MaxOverdueWCFDataSaving = 3020,

        //Synchronisation settings prefix 40
        MaxOverdueSynchronization = 4000,
        MaxOverdueSynchroPc = 4005,
        MaxOverdueSynchroSensOor = 4010,

        //Vruchtbaarheid settings prefix 50
        BehaviorPermissibleDeviationPercentage = 5000,
        /// <summary>
        /// Codes 6000 to 6015 follow 5000 under the same heading, and the heat alert block below
        /// continues the 60xx range from 6020 to 6035.
        /// </summary>
        [LocalizedDescription(typeof(Translations.Translations), "Setting_FreshMaxDim")]
        VerseKoeienMaxDil = 6000, //fresh
        [LocalizedDescription(typeof(Translations.Translations), "Setting_OpenYoungMinAgeInMonths")]
        OpenJongveeMinLeeftijd = 6005, //open young minimum age
        [LocalizedDescription(typeof(Translations.Translations), "Setting_OpenMinDim")]
        OpenKoeienMinDil = 6010, //open
        [LocalizedDescription(typeof(Translations.Translations), "Setting_OpenMaxDim")]
        OpenKoeienMaxDil = 6011, //open
        [LocalizedDescription(typeof(Translations.Translations), "Setting_CloseUpDaysSinceLastBreeding")]
        CloseUpKoeienMinDagenDrachtig = 6015, //closeup

        //Heat alert Settings prefix 60
        [LocalizedDescription(typeof(Translations.Translations), "Setting_GeenTochtAlsBewustGust")]
        GeenTochtAlsBewustGust = 6020,
        /// <summary>
        /// The waiting-period pairs end in 1 and 2 (6021 Koe, 6022 Vaars), and the pairs below end
        /// in M and Y at consecutive codes, for example 6025 and 6026.
        /// </summary>
        [LocalizedDescription(typeof(Translations.Translations), "Setting_GeenTochtBinnenWachtperiodeAfkalvenKoe")]
        GeenTochtBinnenWachtperiodeAfkalvenKoe = 6021,
        [LocalizedDescription(typeof(Translations.Translations), "Setting_GeenTochtBinnenWachtperiodeAfkalvenVaars")]
        GeenTochtBinnenWachtperiodeAfkalvenVaars = 6022,
        [LocalizedDescription(typeof(Translations.Translations), "Setting_GeenTochtNaVervalPeriodeDrachtigMelkvee")]
        GeenTochtNaVervalPeriodeDrachtigMelkvee = 6023,
        [LocalizedDescription(typeof(Translations.Translations), "Setting_GeenTochtNaVervalPeriodeDrachtigJongvee")]
        GeenTochtNaVervalPeriodeDrachtigJongvee = 6024,
        [LocalizedDescription(typeof(Translations.Translations), "Setting_NoHeatAlertsAfterInseminationOrHeatEventM")]
        NoHeatAlertsAfterInseminationOrHeatEventM = 6025,
        [LocalizedDescription(typeof(Translations.Translations), "Setting_NoHeatAlertsAfterInseminationOrHeatEventY")]
        NoHeatAlertsAfterInseminationOrHeatEventY = 6026,
        [LocalizedDescription(typeof(Translations.Translations), "Setting_GeenTochtAlsJongerDanJongvee")]
        GeenTochtAlsJongerDanJongvee = 6027,
        [LocalizedDescription(typeof(Translations.Translations), "Setting_GeenTochtBinnenWachtperiodeKoppelen")]
        GeenTochtBinnenWachtperiodeKoppelen = 6028,
        [LocalizedDescription(typeof(Translations.Translations), "Setting_GeenTochtOpkomend")]
        GeenTochtOpkomend = 6029,
        [LocalizedDescription(typeof(Translations.Translations), "Setting_GeenTochtVerdacht")]
        GeenTochtVerdacht = 6030,
        [LocalizedDescription(typeof(Translations.Translations), "Setting_ShowHeatAlertsForPregnantM")]
        ShowHeatAlertsForPregnantM = 6031,
        [LocalizedDescription(typeof(Translations.Translations), "Setting_ShowHeatAlertsForPregnantY")]
        ShowHeatAlertsForPregnantY = 6032,
        [LocalizedDescription(typeof(Translations.Translations), "Setting_ShowHeatAlertsForDry")]
        ShowHeatAlertsForDry = 6035,

        //Health alert Settings prefix 65
        [LocalizedDescription(typeof(Translations.Translations), "Setting_NoHealthAlertInsideWaitingPeriodLinking")]
        NoHealthAlertInsideWaitingPeriodLinking = 6500,
        /// <summary>
        /// Health settings run from 6500 to 6506, with the M, D and Y variants of the minimum
        /// suspicious duration at 6503 to 6505.
        /// </summary>
        [LocalizedDescription(typeof(Translations.Translations), "Setting_GeenGezondheidVerdacht")]
        GeenGezondheidVerdacht = 6501,
        [LocalizedDescription(typeof(Translations.Translations), "Setting_MinSuspiciousHealthDuration")]
        MinSuspiciousHealthDuration = 6502,
        [LocalizedDescription(typeof(Translations.Translations), "Setting_MinSuspiciousHealthDurationM")]
        MinSuspiciousHealthDurationM = 6503,
        [LocalizedDescription(typeof(Translations.Translations), "Setting_MinSuspiciousHealthDurationD")]
        MinSuspiciousHealthDurationD = 6504,
        [LocalizedDescription(typeof(Translations.Translations), "Setting_MinSuspiciousHealthDurationY")]
        MinSuspiciousHealthDurationY = 6505,
        [LocalizedDescription(typeof(Translations.Translations), "Setting_SensitivityHealthAlertsDryCows")]
        SensitivityHealthAlertsDryCows = 6506,
        /// <summary>
        /// GroupChangeAffectsAlertPeriod is 7000, outside the 65xx range of the members declared
        /// around it.
        /// </summary>
        [LocalizedDescription(typeof(Translations.Translations), "Setting_GroupChangeAffectsAlertPeriod")]
        GroupChangeAffectsAlertPeriod = 7000,
        /// <summary>
        /// These two chart settings and EnableOtap have no translation key, unlike their
        /// neighbours.
        /// </summary>
        ChartRuminationOffset = 6600,
        ChartRuminationMultiplier = 6601,
        EnableOtap = 8000,

        //FertilityInsights prefix 90
        [LocalizedDescription(typeof(Translations.Translations), "Setting_CowAvgCycluslenght")]
        CowAvgCycluslenght = 9000,
        /// <summary>
        /// Cycle settings come as average and range pairs: cows at 9000 and 9001, young stock at
        /// 9002 and 9003.
        /// </summary>
        [LocalizedDescription(typeof(Translations.Translations), "Setting_CowRangeCycluslenght")]
        CowRangeCycluslenght = 9001,
        [LocalizedDescription(typeof(Translations.Translations), "Setting_YoungAvgCycluslenght")]
        YoungAvgCycluslenght = 9002,
        [LocalizedDescription(typeof(Translations.Translations), "Setting_YoungRangeCycluslenght")]
        YoungRangeCycluslenght = 9003,
        [LocalizedDescription(typeof(Translations.Translations), "Setting_MinimumNoOfDaysInLactationToShowCow")]
        MinimumNoOfDaysInLactationToShowCow = 9004,
        [LocalizedDescription(typeof(Translations.Translations), "Setting_MinimumNoOfDaysInLactationToShowHeifer")]
        MinimumNoOfDaysInLactationToShowHeifer = 9005,
        [LocalizedDescription(typeof(Translations.Translations), "Setting_MinAgeFertilityInsights")]
        MinAgeFertilityInsights = 9006,

        //Nutrition alert Settings prefix 100
        [LocalizedDescription(typeof(Translations.Translations), "Setting_TargetEatingCalving")]
        TargetEatingCalving = 10000,
        /// <summary>
        /// Nutrition targets alternate eating and ruminating, with the calving pair at 10000 and
        /// 10001 and the dry pair at 10002 and 10003.
        /// </summary>
        [LocalizedDescription(typeof(Translations.Translations), "Setting_TargetRuminatingCalving")]
        TargetRuminatingCalving = 10001,
        [LocalizedDescription(typeof(Translations.Translations), "Setting_TargetEatingDry")]
        TargetEatingDry = 10002,
        [LocalizedDescription(typeof(Translations.Translations), "Setting_TargetRuminatingDry")]
        TargetRuminatingDry = 10003,

        //Group alert Settings prefix 101
        [LocalizedDescription(typeof(Translations.Translations), "Setting_SuspendGroupSick")]
        SuspendGroupSick = 10100,
        /// <summary>
        /// Suspend settings for group alerts run from 10100 to 10103.
        /// </summary>
        [LocalizedDescription(typeof(Translations.Translations), "Setting_SuspendGroupStress")]
        SuspendGroupStress = 10101,

        [LocalizedDescription(typeof(Translations.Translations), "Setting_SuspendHeatStress")]
        SuspendHeatStress = 10102,
        [LocalizedDescription(typeof(Translations.Translations), "Setting_SuspendHeatIntake")]
        SuspendHeatIntake = 10103,

        /// <summary>
        /// SuspendTransitionAlerts is 10200, one hundred above the group alert block it follows.
        /// </summary>
        [LocalizedDescription(typeof(Translations.Translations), "Setting_SuspendTransitionAlerts")]
        SuspendTransitionAlerts = 10200,
    }
}
