/*
 * Gives the app's user-facing text as static string properties. Each property reads its text from
 * an embedded resource set through one ResourceManager, which is created on first use and cached
 * in a static field. A static culture override is shared by every getter and is read again on each
 * call. When the override is null, the lookup uses the calling thread's current UI culture. When
 * it is set, every later read uses that language instead. No call order is required: the first
 * string read creates the manager, and each later read reuses it.
 */
namespace BradaRio.Translations {
    using System;
    
    
    /// <summary>
    /// Static accessors for the strings embedded under the base name
    /// "BradaRio.Translations.Translations.cs". Each property passes its own name as the lookup
    /// key, so the key and the property name must stay in step. A key that exists only on one side
    /// still compiles, but the property returns null. DebuggerNonUserCode makes the debugger step
    /// over these getters.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Translations_cs {
        
        /// <summary>
        /// Cached lookup object shared by every string property. It stays null until the
        /// ResourceManager getter first runs, and nothing in this class resets it afterwards.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Culture override passed to every GetString call. Its default of null makes the
        /// ResourceManager fall back to CultureInfo.CurrentUICulture for each lookup. Because the
        /// field is static, one assignment changes the language for all callers in the process.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// The constructor is internal, so code outside this assembly cannot create an instance.
        /// Every member that does work is static, so an instance would carry no state of its own.
        /// </summary>
        internal Translations_cs() {
        }
        
        /// <summary>
        /// EditorBrowsableState.Advanced can hide this member from code-completion lists in editors
        /// that honor the setting. It stays public and callable.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            // Creates the manager lazily, so loading the resources is deferred until the first
            // string is actually read.
            get {
                // object.Equals(null, x) is true only when the field is still unset. From the
                // second access on, this branch is skipped and the cached instance is returned.
                if (object.Equals(null, resourceMan)) {
                    // The base name must match the embedded .resources name exactly, including the
                    // ".cs" segment, because the manager looks it up by that name in this type's
                    // assembly and in satellite assemblies for specific cultures. A wrong name
                    // does not fail here. It fails later, when the first GetString call finds no
                    // neutral resources and throws MissingManifestResourceException.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BradaRio.Translations.Translations.cs", typeof(Translations_cs).Assembly);
                    // The manager is built into a local first and only then stored, so the shared
                    // field never holds a half-initialized value.
                    resourceMan = temp;
                }
                // Returns the same instance on every call after creation. Callers can use it
                // directly for keys that have no property here, passing Culture themselves.
                return resourceMan;
            }
        }
        
        /// <summary>
        /// Lets callers pin the language of all property reads instead of following the thread's UI
        /// culture.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                // Returns null while no override has been set, which means the thread's current UI
                // culture is in effect.
                return resourceCulture;
            }
            set {
                // The setter stores the value without checking it, and null is accepted. Assigning
                // null restores the default of following CurrentUICulture. For example, after
                // Culture = new CultureInfo("nl-NL"), reading Ok looks first in nl-NL resources,
                // then nl, then the neutral set. Strings already read by callers are not
                // refreshed.
                resourceCulture = value;
            }
        }
        
        public static string FertilityStatus_EmbryoImplantatie {
            get {
                // This key is separate from CowEvent_EmbryoImplantation further down. Changing the
                // text of one leaves the other unchanged.
                return ResourceManager.GetString("FertilityStatus_EmbryoImplantatie", resourceCulture);
            }
        }
        
        public static string HeatAlerts {
            get {
                // A different key from NotificationHeatAlerts and NotificationHeatAlertsMessage,
                // so each of the three can carry different text.
                return ResourceManager.GetString("HeatAlerts", resourceCulture);
            }
        }
        
        public static string BehavioursAroundEvent {
            get {
                // Differs from BehaviourAroundEvent only by the plural "s". Key matching is exact
                // unless IgnoreCase is set on the manager, so a typo in either name would make the
                // lookup return null.
                return ResourceManager.GetString("BehavioursAroundEvent", resourceCulture);
            }
        }
        
        public static string Suspect {
            get {
                // Like every getter, this does a fresh lookup on each read, using whatever Culture
                // holds at that moment.
                return ResourceManager.GetString("Suspect", resourceCulture);
            }
        }
        
        public static string ModuleName_Nutrition {
            get {
                // One of the module-name keys, together with ModuleName_Health and
                // ModuleName_Fertility. Each is looked up on its own.
                return ResourceManager.GetString("ModuleName_Nutrition", resourceCulture);
            }
        }
        
        public static string No {
            get {
                // Paired with Yes further down. They are independent keys, so a language can
                // translate one without the other. A missing entry falls back to a parent culture
                // before reaching null.
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        public static string AnimalTemperature {
            get {
                // Kept apart from Temperature and GroupTemperature, so the three labels can read
                // differently in each language.
                return ResourceManager.GetString("AnimalTemperature", resourceCulture);
            }
        }
        
        public static string About {
            get {
                // The lookup uses the current resourceCulture value. Setting Culture between two
                // reads can therefore give two different texts for the same property.
                return ResourceManager.GetString("About", resourceCulture);
            }
        }
        
        public static string CowEvent_Abortion {
            get {
                // The CowEvent_ keys share a prefix but are unrelated lookups. The prefix only
                // groups names in the resource file.
                return ResourceManager.GetString("CowEvent_Abortion", resourceCulture);
            }
        }
        
        public static string ModuleName_Health {
            get {
                // Resolved the same way as ModuleName_Nutrition: the culture chain first, then the
                // neutral resources.
                return ResourceManager.GetString("ModuleName_Health", resourceCulture);
            }
        }
        
        public static string NutritionGroups {
            get {
                // Separate from Groups, BiologicalGroups and AnimalGroup. All four keys must exist
                // in the neutral resources, or reads fall through to null.
                return ResourceManager.GetString("NutritionGroups", resourceCulture);
            }
        }
        
        public static string CowEvent_Birth {
            get {
                // Distinct from CowEvent_Calving further down. Both keys exist side by side and
                // are looked up separately.
                return ResourceManager.GetString("CowEvent_Birth", resourceCulture);
            }
        }
        
        public static string Setting_GeenTochtBinnenWachtperiodeAfkalvenVaars {
            get {
                // Setting_ keys are plain text labels like the others. This class gives no setting
                // values, only their display text.
                return ResourceManager.GetString("Setting_GeenTochtBinnenWachtperiodeAfkalvenVaars", resourceCulture);
            }
        }
        
        public static string Password {
            get {
                // Gives a label text from the embedded resources. It does not read or store any
                // credential.
                return ResourceManager.GetString("Password", resourceCulture);
            }
        }
        
        public static string NotActive {
            get {
                // NotActive, Active and HighActive are three separate keys. Each resolves on its
                // own through the culture fallback.
                return ResourceManager.GetString("NotActive", resourceCulture);
            }
        }
        
        public static string Activity {
            get {
                // A plain label lookup. The null culture default means the device's UI language
                // decides the result.
                return ResourceManager.GetString("Activity", resourceCulture);
            }
        }
        
        public static string Label_Language {
            get {
                // Separate from ThisLanguage. This key holds the caption, while ThisLanguage's
                // value depends on which culture's resource set matched.
                return ResourceManager.GetString("Label_Language", resourceCulture);
            }
        }
        
        public static string Temperature {
            get {
                // Shares nothing with AnimalTemperature or GroupTemperature except the
                // ResourceManager and the culture.
                return ResourceManager.GetString("Temperature", resourceCulture);
            }
        }
        
        public static string Settings {
            get {
                // Unrelated to ManagementSettings and Setting_ManageNotifications. Each is its own
                // key.
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }
        
        public static string Label_SensoorId {
            get {
                // The key is spelled exactly like the property, "Label_SensoorId". Correcting the
                // spelling on only one side would return null.
                return ResourceManager.GetString("Label_SensoorId", resourceCulture);
            }
        }
        
        public static string Filter {
            get {
                // Resolved through the shared manager, which keeps loaded resource sets between
                // calls.
                return ResourceManager.GetString("Filter", resourceCulture);
            }
        }
        
        public static string ModuleName_Fertility {
            get {
                // Same pattern as the other ModuleName_ keys: exact key, current resourceCulture,
                // null if no level of the fallback chain has it.
                return ResourceManager.GetString("ModuleName_Fertility", resourceCulture);
            }
        }
        
        public static string BehaviourAroundEvent {
            get {
                // The singular counterpart of BehavioursAroundEvent. Both keys must stay present,
                // because neither falls back to the other.
                return ResourceManager.GetString("BehaviourAroundEvent", resourceCulture);
            }
        }
        
        public static string Age {
            get {
                // Reads the label each time it is called. Holding the returned string keeps the
                // language that was active when it was read.
                return ResourceManager.GetString("Age", resourceCulture);
            }
        }
        
        public static string FertilityStatus {
            get {
                // The base key of the FertilityStatus_ group. It does not combine with the
                // suffixed keys: each suffix is a separate entry.
                return ResourceManager.GetString("FertilityStatus", resourceCulture);
            }
        }
        
        public static string ChangeServer {
            get {
                // Separate from ChangeServerContent, so a heading and its body text can be
                // translated independently.
                return ResourceManager.GetString("ChangeServer", resourceCulture);
            }
        }
        
        public static string OpenYoungStock {
            get {
                // One of the herd-list names, along with OpenCows, DryCows, FreshCows, YoungStock
                // and others. All are independent keys.
                return ResourceManager.GetString("OpenYoungStock", resourceCulture);
            }
        }
        
        public static string Setting_GeenTochtBinnenWachtperiodeInseminatieMelkvee {
            get {
                // A long key name that must match the resource entry character for character. The
                // property name mirrors it exactly.
                return ResourceManager.GetString("Setting_GeenTochtBinnenWachtperiodeInseminatieMelkvee", resourceCulture);
            }
        }
        
        public static string CowEvent_Mating {
            get {
                // Independent of FertilityStatus_Dekking. The two lookups share no text unless the
                // resource files repeat it.
                return ResourceManager.GetString("CowEvent_Mating", resourceCulture);
            }
        }
        
        public static string DryCows {
            get {
                // Separate from Dry, so a list name and a short status word can differ in each
                // language.
                return ResourceManager.GetString("DryCows", resourceCulture);
            }
        }
        
        public static string Feedfactor {
            get {
                // The key is spelled "Feedfactor" with a lowercase f in the middle. Matching is
                // case-sensitive by default, so "FeedFactor" would not be found.
                return ResourceManager.GetString("Feedfactor", resourceCulture);
            }
        }
        
        public static string Ok {
            get {
                // A short button-style label. A culture without this key falls back through its
                // parents to the neutral value.
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }
        
        public static string Label_LastCalvingDate {
            get {
                // Together with the other Label_ keys, this reads a field caption. None of these
                // properties formats or combines values.
                return ResourceManager.GetString("Label_LastCalvingDate", resourceCulture);
            }
        }
        
        public static string Eating {
            get {
                // Like every getter, this looks the text up on each access and does not cache the
                // result in this class.
                return ResourceManager.GetString("Eating", resourceCulture);
            }
        }
        
        public static string SearchDevices {
            get {
                // Separate from Placeholder_SearchDevice, so a command label and a search-box hint
                // can have different wording.
                return ResourceManager.GetString("SearchDevices", resourceCulture);
            }
        }
        
        public static string HoursPerDay {
            get {
                // Distinct from DurationInHours and Hour. Each key is resolved on its own.
                return ResourceManager.GetString("HoursPerDay", resourceCulture);
            }
        }
        
        public static string CowEvent_NoBreed {
            get {
                // Shares the CowEvent_ prefix only by name. The lookup is the same exact-key
                // GetString call.
                return ResourceManager.GetString("CowEvent_NoBreed", resourceCulture);
            }
        }
        
        public static string Dry {
            get {
                // A short status word, separate from DryCows and CowEvent_DryOff.
                return ResourceManager.GetString("Dry", resourceCulture);
            }
        }
        
        public static string AlternativeServerWarning {
            get {
                // A warning text returned as a plain string. This class does not decide when it is
                // shown.
                return ResourceManager.GetString("AlternativeServerWarning", resourceCulture);
            }
        }
        
        public static string GroupTemperature {
            get {
                // The third temperature-related key. Missing translations fall back to the neutral
                // resources like any other key.
                return ResourceManager.GetString("GroupTemperature", resourceCulture);
            }
        }
        
        public static string FertilityStatus_Drachtigheidstest_Positief {
            get {
                // One of the pregnancy-test status keys. Its Negatief and Twijfel siblings are
                // separate entries with no shared fallback between them.
                return ResourceManager.GetString("FertilityStatus_Drachtigheidstest_Positief", resourceCulture);
            }
        }
        
        public static string ChangeServerContent {
            get {
                // Paired with ChangeServer. If only one of the two keys is translated for a
                // culture, the other shows its neutral text.
                return ResourceManager.GetString("ChangeServerContent", resourceCulture);
            }
        }
        
        public static string UserWarning_InvalidCredentials {
            get {
                // The credential error text. It is separate from UserError_UnableToLogin, so the
                // two failures can be worded differently.
                return ResourceManager.GetString("UserWarning_InvalidCredentials", resourceCulture);
            }
        }
        
        public static string Setting_OpenMinDim {
            get {
                // Paired with Setting_OpenMaxDim. Both are caption lookups and hold no numeric
                // limits.
                return ResourceManager.GetString("Setting_OpenMinDim", resourceCulture);
            }
        }
        
        public static string Setting_OpenMaxDim {
            get {
                // The upper-bound caption of the pair. The values these settings govern are not
                // part of this class.
                return ResourceManager.GetString("Setting_OpenMaxDim", resourceCulture);
            }
        }
        
        public static string AllCows {
            get {
                // Resolved through the shared manager with the current Culture, or the UI culture
                // when Culture is null.
                return ResourceManager.GetString("AllCows", resourceCulture);
            }
        }
        
        public static string FertilityStatus_Tochtig {
            get {
                // One of the FertilityStatus_ entries. The property name and the key must keep the
                // same spelling.
                return ResourceManager.GetString("FertilityStatus_Tochtig", resourceCulture);
            }
        }
        
        public static string DaysInMilkingAbbreviation {
            get {
                // Holds only the display text of the abbreviation. Nothing here computes days.
                return ResourceManager.GetString("DaysInMilkingAbbreviation", resourceCulture);
            }
        }
        
        public static string NotificationHealthAlerts {
            get {
                // Separate from HealthAlerts and NotificationHealthAlertsMessage. Each of the
                // three is looked up independently.
                return ResourceManager.GetString("NotificationHealthAlerts", resourceCulture);
            }
        }
        
        public static string Label_DateOfBirth {
            get {
                // Another Label_ caption, read fresh on every access.
                return ResourceManager.GetString("Label_DateOfBirth", resourceCulture);
            }
        }
        
        public static string ApplicationTitle {
            get {
                // Read like any other key. A culture without its own entry falls back to the
                // neutral title.
                return ResourceManager.GetString("ApplicationTitle", resourceCulture);
            }
        }
        
        public static string Logout {
            get {
                // Paired with Login, ConfirmLogout and ConfirmLogoutMessage. These are four
                // separate keys.
                return ResourceManager.GetString("Logout", resourceCulture);
            }
        }
        
        public static string PreviousCow {
            get {
                // Paired with NextCow. A missing translation for one of them does not affect the
                // other.
                return ResourceManager.GetString("PreviousCow", resourceCulture);
            }
        }
        
        public static string FertilityStatus_Geen {
            get {
                // The FertilityStatus_ key with the "Geen" suffix, kept apart from None and
                // CowEventResult_None.
                return ResourceManager.GetString("FertilityStatus_Geen", resourceCulture);
            }
        }
        
        public static string Young {
            get {
                // Separate from YoungStock and OpenYoungStock, although the names overlap.
                return ResourceManager.GetString("Young", resourceCulture);
            }
        }
        
        public static string NotRecognized {
            get {
                // Distinct from Notfound and NotLinked. Each key is resolved independently.
                return ResourceManager.GetString("NotRecognized", resourceCulture);
            }
        }
        
        public static string Setting_GeenTochtNaVervalPeriodeDrachtigMelkvee {
            get {
                // Differs from Setting_GeenTochtNaVervalPeriodeDrachtigJongvee only in its final
                // word. Both entries must exist for both lookups to succeed.
                return ResourceManager.GetString("Setting_GeenTochtNaVervalPeriodeDrachtigMelkvee", resourceCulture);
            }
        }
        
        public static string Group {
            get {
                // Singular counterpart of Groups. The key is matched exactly, so the two never
                // substitute for each other.
                return ResourceManager.GetString("Group", resourceCulture);
            }
        }
        
        public static string CompanyList {
            get {
                // Separate from EmptyCompaniesList, Placeholder_SearchCompany and SwitchCompany.
                return ResourceManager.GetString("CompanyList", resourceCulture);
            }
        }
        
        public static string Devices {
            get {
                // Read through the shared ResourceManager. The result depends on the culture in
                // effect at the time of the call.
                return ResourceManager.GetString("Devices", resourceCulture);
            }
        }
        
        public static string BiologicalGroups {
            get {
                // Distinct from BiologicalCategories. Both are plain label lookups.
                return ResourceManager.GetString("BiologicalGroups", resourceCulture);
            }
        }
        
        public static string FertilityStatus_BewustGust {
            get {
                // Has a matching setting caption, Setting_GeenTochtAlsBewustGust, which is a
                // separate key with its own text.
                return ResourceManager.GetString("FertilityStatus_BewustGust", resourceCulture);
            }
        }
        
        public static string CowEvent_PregnancyTest {
            get {
                // Event label, independent of the FertilityStatus_Drachtigheidstest keys.
                return ResourceManager.GetString("CowEvent_PregnancyTest", resourceCulture);
            }
        }
        
        public static string CowEvent_EnteringHerd {
            get {
                // Paired with CowEvent_ExitHerd. The two keys resolve separately through the
                // fallback chain.
                return ResourceManager.GetString("CowEvent_EnteringHerd", resourceCulture);
            }
        }
        
        public static string CowEvent_EmbryoFlushing {
            get {
                // Separate from FertilityStatus_EtSpoelen. The shared resource set holds both.
                return ResourceManager.GetString("CowEvent_EmbryoFlushing", resourceCulture);
            }
        }
        
        public static string ConfirmLogoutMessage {
            get {
                // The body text that goes with ConfirmLogout. A culture lacking one of the two
                // shows the neutral text for that key only.
                return ResourceManager.GetString("ConfirmLogoutMessage", resourceCulture);
            }
        }
        
        public static string FertilityStatus_Drachtigheidstest_Twijfel {
            get {
                // The pregnancy-test status ending in "Twijfel". It is unrelated to
                // CowEventResult_Doubt as far as lookup is concerned.
                return ResourceManager.GetString("FertilityStatus_Drachtigheidstest_Twijfel", resourceCulture);
            }
        }
        
        public static string NotificationHeatAlerts {
            get {
                // Separate from NotificationHeatAlertsMessage, so a title and its message can be
                // translated independently.
                return ResourceManager.GetString("NotificationHeatAlerts", resourceCulture);
            }
        }
        
        public static string Setting_OpenYoungMinAgeInMonths {
            get {
                // The key mentions months, but this getter returns only the caption text and no
                // number.
                return ResourceManager.GetString("Setting_OpenYoungMinAgeInMonths", resourceCulture);
            }
        }
        
        public static string NextCow {
            get {
                // Paired with PreviousCow. Each is resolved on its own.
                return ResourceManager.GetString("NextCow", resourceCulture);
            }
        }
        
        public static string Reload {
            get {
                // Separate from ReloadAllData. The two keys do not fall back to each other.
                return ResourceManager.GetString("Reload", resourceCulture);
            }
        }
        
        public static string FertilityStatus_Verworpen {
            get {
                // Another FertilityStatus_ key. Renaming only the property or only the resource
                // entry makes this return null.
                return ResourceManager.GetString("FertilityStatus_Verworpen", resourceCulture);
            }
        }
        
        public static string NutritionByDay {
            get {
                // Paired with NutritionByHour. The lookups are identical except for the key.
                return ResourceManager.GetString("NutritionByDay", resourceCulture);
            }
        }
        
        public static string FertilityStatus_Dekking {
            get {
                // Status key ending in "Dekking". The event label CowEvent_Mating is a separate
                // entry.
                return ResourceManager.GetString("FertilityStatus_Dekking", resourceCulture);
            }
        }
        
        public static string Login {
            get {
                // Counterpart of Logout. Both are read fresh each time with the current culture.
                return ResourceManager.GetString("Login", resourceCulture);
            }
        }
        
        public static string SelectBradarioUrl {
            get {
                // The existing note on Label_BradarioServer says this key is kept separate from
                // that one and from Server.
                return ResourceManager.GetString("SelectBradarioUrl", resourceCulture);
            }
        }
        
        /// <summary>
        /// Separate key from Server and SelectBradarioUrl.
        /// </summary>
        public static string Label_BradarioServer {
            get {
                // The property name and key are identical, as in every other getter here.
                return ResourceManager.GetString("Label_BradarioServer", resourceCulture);
            }
        }
        
        public static string DataIsLoading {
            get {
                // Separate from NoDataAvailable and the load-failure messages further down.
                return ResourceManager.GetString("DataIsLoading", resourceCulture);
            }
        }
        
        public static string CowEvent_UterusClearTest {
            get {
                // Event label, kept separate from FertilityStatus_BaarmoederSchoon.
                return ResourceManager.GetString("CowEvent_UterusClearTest", resourceCulture);
            }
        }
        
        public static string CowEvent_EmbryoImplantation {
            get {
                // The English-named counterpart of FertilityStatus_EmbryoImplantatie. The two are
                // distinct keys.
                return ResourceManager.GetString("CowEvent_EmbryoImplantation", resourceCulture);
            }
        }
        
        public static string Label_AnimalNumber {
            get {
                // Separate from Placeholder_SearchAnimalNumber, so the caption and the search hint
                // can be worded differently.
                return ResourceManager.GetString("Label_AnimalNumber", resourceCulture);
            }
        }
        
        public static string FreshCows {
            get {
                // One of the herd-list names. It is independent of Setting_FreshMaxDim.
                return ResourceManager.GetString("FreshCows", resourceCulture);
            }
        }
        
        public static string SystemStatus {
            get {
                // Separate from NotAuthorized_SystemStatusMessage and SystemAlerts.
                return ResourceManager.GetString("SystemStatus", resourceCulture);
            }
        }
        
        public static string Setting_FreshMaxDim {
            get {
                // Caption text only. Any limit this setting stands for is kept elsewhere.
                return ResourceManager.GetString("Setting_FreshMaxDim", resourceCulture);
            }
        }
        
        public static string CowEvent_ExitHerd {
            get {
                // Counterpart of CowEvent_EnteringHerd, resolved on its own.
                return ResourceManager.GetString("CowEvent_ExitHerd", resourceCulture);
            }
        }
        
        public static string FertilityStatus_EtSpoelen {
            get {
                // Status key ending in "EtSpoelen", separate from CowEvent_EmbryoFlushing.
                return ResourceManager.GetString("FertilityStatus_EtSpoelen", resourceCulture);
            }
        }
        
        public static string Username {
            get {
                // A caption for the field. It does not read any user's name; Label_CurrentUsername
                // is a separate key.
                return ResourceManager.GetString("Username", resourceCulture);
            }
        }
        
        public static string SortBy {
            get {
                // A plain label lookup using the shared culture setting.
                return ResourceManager.GetString("SortBy", resourceCulture);
            }
        }
        
        public static string Setting_GeenTochtOpkomend {
            get {
                // One of the Setting_GeenTocht captions. Each suffix is a different entry in the
                // resource set.
                return ResourceManager.GetString("Setting_GeenTochtOpkomend", resourceCulture);
            }
        }
        
        public static string ThisLanguage {
            get {
                // The value changes with the resolved culture. With Culture left null, the result
                // follows CurrentUICulture at the time of the call.
                return ResourceManager.GetString("ThisLanguage", resourceCulture);
            }
        }
        
        public static string NotificationHealthAlertsMessage {
            get {
                // The message that goes with NotificationHealthAlerts. The two keys are separate.
                return ResourceManager.GetString("NotificationHealthAlertsMessage", resourceCulture);
            }
        }
        
        public static string UserError_UnableToLogin {
            get {
                // Separate from UserWarning_InvalidCredentials, so a general failure and a
                // credential failure read differently.
                return ResourceManager.GetString("UserError_UnableToLogin", resourceCulture);
            }
        }
        
        public static string Setting_CloseUpDaysSinceLastBreeding {
            get {
                // The caption only. DaysSinceLastBreeding is another key with its own text.
                return ResourceManager.GetString("Setting_CloseUpDaysSinceLastBreeding", resourceCulture);
            }
        }
        
        public static string CloseUp {
            get {
                // A herd-list name, looked up like the others.
                return ResourceManager.GetString("CloseUp", resourceCulture);
            }
        }
        
        public static string Alert {
            get {
                // Singular counterpart of Alerts. Exact key matching keeps them apart.
                return ResourceManager.GetString("Alert", resourceCulture);
            }
        }
        
        public static string Label_DateLastFertilityEvent {
            get {
                // Another Label_ caption, read on each access.
                return ResourceManager.GetString("Label_DateLastFertilityEvent", resourceCulture);
            }
        }
        
        public static string Error {
            get {
                // Separate from Warning. Both are plain lookups.
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        public static string FertilityStatus_Afkalven {
            get {
                // Status key ending in "Afkalven", separate from the CowEvent_Calving and
                // CowEvent_Birth labels.
                return ResourceManager.GetString("FertilityStatus_Afkalven", resourceCulture);
            }
        }
        
        public static string Setting_GeenTochtAlsBewustGust {
            get {
                // The setting caption that goes with FertilityStatus_BewustGust. They are two
                // separate entries.
                return ResourceManager.GetString("Setting_GeenTochtAlsBewustGust", resourceCulture);
            }
        }
        
        public static string NonSyncedCows {
            get {
                // A list name, resolved with the current culture.
                return ResourceManager.GetString("NonSyncedCows", resourceCulture);
            }
        }
        
        public static string CowEvent_Diagnosis {
            get {
                // Event label, independent of the other CowEvent_ keys.
                return ResourceManager.GetString("CowEvent_Diagnosis", resourceCulture);
            }
        }
        
        public static string Placeholder_SearchDevice {
            get {
                // Search-box hint, separate from SearchDevices.
                return ResourceManager.GetString("Placeholder_SearchDevice", resourceCulture);
            }
        }
        
        public static string NotificationDeviceAlerts {
            get {
                // Paired with NotificationDeviceAlertsMessage. Each title and message key stands
                // alone.
                return ResourceManager.GetString("NotificationDeviceAlerts", resourceCulture);
            }
        }
        
        public static string FertilityStatus_Drachtigheidstest_Negatief {
            get {
                // The pregnancy-test status ending in "Negatief", distinct from
                // CowEventResult_Negative.
                return ResourceManager.GetString("FertilityStatus_Drachtigheidstest_Negatief", resourceCulture);
            }
        }
        
        public static string CowEvent_Death {
            get {
                // Event label, read fresh on each access.
                return ResourceManager.GetString("CowEvent_Death", resourceCulture);
            }
        }
        
        public static string Label_VersionNumber {
            get {
                // Holds only the caption. No version value is read here.
                return ResourceManager.GetString("Label_VersionNumber", resourceCulture);
            }
        }
        
        public static string Label_LactationNumber {
            get {
                // Separate from LactationX and LactationXOrHigher.
                return ResourceManager.GetString("Label_LactationNumber", resourceCulture);
            }
        }
        
        public static string CowEvent_HormoneTreatment {
            get {
                // Event label, independent of the other CowEvent_ keys.
                return ResourceManager.GetString("CowEvent_HormoneTreatment", resourceCulture);
            }
        }
        
        public static string UnableToLoadData_ShowPreviousData {
            get {
                // Separate from Message_CouldNotLoadNewData and
                // WarningCouldNotLoadDataCheckYourInternet. These are three distinct keys.
                return ResourceManager.GetString("UnableToLoadData_ShowPreviousData", resourceCulture);
            }
        }
        
        public static string NutritionByHour {
            get {
                // Counterpart of NutritionByDay.
                return ResourceManager.GetString("NutritionByHour", resourceCulture);
            }
        }
        
        public static string ConfirmLogout {
            get {
                // Heading key that goes with ConfirmLogoutMessage.
                return ResourceManager.GetString("ConfirmLogout", resourceCulture);
            }
        }
        
        public static string HealthAlerts {
            get {
                // Separate from NotificationHealthAlerts. It resolves through the same fallback
                // chain.
                return ResourceManager.GetString("HealthAlerts", resourceCulture);
            }
        }
        
        public static string NoDataAvailable {
            get {
                // Distinct from DataIsLoading and EmptyCompaniesList.
                return ResourceManager.GetString("NoDataAvailable", resourceCulture);
            }
        }
        
        public static string Placeholder_SearchCompany {
            get {
                // Search hint, separate from CompanyList.
                return ResourceManager.GetString("Placeholder_SearchCompany", resourceCulture);
            }
        }
        
        public static string Setting_GeenTochtBinnenWachtperiodeInseminatieJongvee {
            get {
                // Differs from the Melkvee variant only in its last word. Both keys must be
                // present.
                return ResourceManager.GetString("Setting_GeenTochtBinnenWachtperiodeInseminatieJongvee", resourceCulture);
            }
        }
        
        public static string Day {
            get {
                // Singular counterpart of Days. The keys are matched exactly.
                return ResourceManager.GetString("Day", resourceCulture);
            }
        }
        
        public static string FertilityStatus_Droogzetten {
            get {
                // Status key separate from CowEvent_DryOff and Dry.
                return ResourceManager.GetString("FertilityStatus_Droogzetten", resourceCulture);
            }
        }
        
        public static string FertilityStatus_Drachtigheidstest {
            get {
                // The base pregnancy-test status. Its Positief, Negatief and Twijfel variants are
                // separate entries.
                return ResourceManager.GetString("FertilityStatus_Drachtigheidstest", resourceCulture);
            }
        }
        
        public static string OpenCows {
            get {
                // A herd-list name, looked up like the others.
                return ResourceManager.GetString("OpenCows", resourceCulture);
            }
        }
        
        public static string Legend {
            get {
                // A plain label lookup with the current culture.
                return ResourceManager.GetString("Legend", resourceCulture);
            }
        }
        
        public static string FertilityStatus_BaarmoederSchoon {
            get {
                // Status key, separate from CowEvent_UterusClearTest.
                return ResourceManager.GetString("FertilityStatus_BaarmoederSchoon", resourceCulture);
            }
        }
        
        public static string Label_NumberOfInseminations {
            get {
                // Caption only. No count is calculated here.
                return ResourceManager.GetString("Label_NumberOfInseminations", resourceCulture);
            }
        }
        
        public static string DaysAroundX {
            get {
                // Like every getter, this returns the stored text unchanged and does no
                // formatting.
                return ResourceManager.GetString("DaysAroundX", resourceCulture);
            }
        }
        
        public static string Setting_GeenTochtBinnenWachtperiodeAfkalvenKoe {
            get {
                // Differs from the Vaars variant only in its last word. Each is a separate entry.
                return ResourceManager.GetString("Setting_GeenTochtBinnenWachtperiodeAfkalvenKoe", resourceCulture);
            }
        }
        
        public static string Active {
            get {
                // Sibling of NotActive and HighActive.
                return ResourceManager.GetString("Active", resourceCulture);
            }
        }
        
        public static string SwitchCompany {
            get {
                // Separate from CompanyList and the company search hint.
                return ResourceManager.GetString("SwitchCompany", resourceCulture);
            }
        }
        
        public static string Duration {
            get {
                // Distinct from DurationInHours.
                return ResourceManager.GetString("Duration", resourceCulture);
            }
        }
        
        public static string Setting_GeenTochtAlsJongerDanJongvee {
            get {
                // A Setting_GeenTocht caption, resolved on its own.
                return ResourceManager.GetString("Setting_GeenTochtAlsJongerDanJongvee", resourceCulture);
            }
        }
        
        public static string CowEvent_DryOff {
            get {
                // Event label, distinct from the Dry and FertilityStatus_Droogzetten keys.
                return ResourceManager.GetString("CowEvent_DryOff", resourceCulture);
            }
        }
        
        public static string CowEvent_Heat {
            get {
                // Event label, separate from Heat and HeatAlerts.
                return ResourceManager.GetString("CowEvent_Heat", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                // Distinct from Cancelled. The keys are not interchangeable.
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string NotificationDeviceAlertsMessage {
            get {
                // The message that goes with NotificationDeviceAlerts.
                return ResourceManager.GetString("NotificationDeviceAlertsMessage", resourceCulture);
            }
        }
        
        public static string Hour {
            get {
                // Separate from HoursPerDay and HoursAgo.
                return ResourceManager.GetString("Hour", resourceCulture);
            }
        }
        
        public static string Setting_GeenTochtNaVervalPeriodeDrachtigJongvee {
            get {
                // Differs from the Melkvee variant only in its last word. Both entries are needed.
                return ResourceManager.GetString("Setting_GeenTochtNaVervalPeriodeDrachtigJongvee", resourceCulture);
            }
        }
        
        public static string Setting_GeenTochtBinnenWachtperiodeKoppelen {
            get {
                // A Setting_GeenTocht caption. The separate key
                // NoHealthAlertInsideWaitingPeriodLinking has its own text.
                return ResourceManager.GetString("Setting_GeenTochtBinnenWachtperiodeKoppelen", resourceCulture);
            }
        }
        
        public static string Yes {
            get {
                // Counterpart of No, read with the current culture.
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
        
        public static string NotAuthorized_SystemStatusMessage {
            get {
                // Separate from NotAuthorized and NotAuthorized_NutritionModuleMessage.
                return ResourceManager.GetString("NotAuthorized_SystemStatusMessage", resourceCulture);
            }
        }
        
        public static string Rumination {
            get {
                // A plain label lookup through the shared manager.
                return ResourceManager.GetString("Rumination", resourceCulture);
            }
        }
        
        public static string YoungStock {
            get {
                // Separate from Young and OpenYoungStock.
                return ResourceManager.GetString("YoungStock", resourceCulture);
            }
        }
        
        public static string Setting_GeenTochtVerdacht {
            get {
                // Another Setting_GeenTocht caption, resolved independently.
                return ResourceManager.GetString("Setting_GeenTochtVerdacht", resourceCulture);
            }
        }
        
        public static string Placeholder_SearchAnimalNumber {
            get {
                // Search hint, distinct from Placeholder_SearchAnimalOrSensor.
                return ResourceManager.GetString("Placeholder_SearchAnimalNumber", resourceCulture);
            }
        }
        
        public static string HighActive {
            get {
                // Sibling of Active and NotActive.
                return ResourceManager.GetString("HighActive", resourceCulture);
            }
        }
        
        public static string BiologicalCategories {
            get {
                // Distinct from BiologicalGroups.
                return ResourceManager.GetString("BiologicalCategories", resourceCulture);
            }
        }
        
        public static string NotificationHeatAlertsMessage {
            get {
                // The message that goes with NotificationHeatAlerts.
                return ResourceManager.GetString("NotificationHeatAlertsMessage", resourceCulture);
            }
        }
        
        public static string CowEvent_Calving {
            get {
                // Separate from CowEvent_Birth. Both keys are present in the resource set.
                return ResourceManager.GetString("CowEvent_Calving", resourceCulture);
            }
        }
        
        public static string NotAuthorized_NutritionModuleMessage {
            get {
                // Module-specific message, distinct from NotAuthorized.
                return ResourceManager.GetString("NotAuthorized_NutritionModuleMessage", resourceCulture);
            }
        }
        
        public static string NotAuthorized {
            get {
                // The general key. The two NotAuthorized_ message keys are separate entries.
                return ResourceManager.GetString("NotAuthorized", resourceCulture);
            }
        }
        
        public static string Label_CurrentUsername {
            get {
                // Caption only. This class does not know who is signed in.
                return ResourceManager.GetString("Label_CurrentUsername", resourceCulture);
            }
        }
        
        public static string NoMovement {
            get {
                // A plain label lookup.
                return ResourceManager.GetString("NoMovement", resourceCulture);
            }
        }
        
        public static string VerySick {
            get {
                // Distinct from Sick. Both keys are resolved separately.
                return ResourceManager.GetString("VerySick", resourceCulture);
            }
        }
        
        public static string None {
            get {
                // Separate from FertilityStatus_Geen and CowEventResult_None, although they look
                // alike.
                return ResourceManager.GetString("None", resourceCulture);
            }
        }
        
        public static string Potential {
            get {
                // Read fresh on each access with the current culture.
                return ResourceManager.GetString("Potential", resourceCulture);
            }
        }
        
        public static string Sick {
            get {
                // Counterpart of VerySick.
                return ResourceManager.GetString("Sick", resourceCulture);
            }
        }
        
        public static string SelectPeriod {
            get {
                // A plain label lookup.
                return ResourceManager.GetString("SelectPeriod", resourceCulture);
            }
        }
        
        public static string MonthsAgo {
            get {
                // Sibling of DaysAgo, HoursAgo, MinutesAgo and SecondsAgo. Each is its own key.
                return ResourceManager.GetString("MonthsAgo", resourceCulture);
            }
        }
        
        public static string LactationX {
            get {
                // Separate from LactationXOrHigher. The stored text is returned unchanged.
                return ResourceManager.GetString("LactationX", resourceCulture);
            }
        }
        
        public static string LactationXOrHigher {
            get {
                // Distinct from LactationX.
                return ResourceManager.GetString("LactationXOrHigher", resourceCulture);
            }
        }
        
        public static string LactatingCows {
            get {
                // Separate from MilkingCows, although both are herd-list names.
                return ResourceManager.GetString("LactatingCows", resourceCulture);
            }
        }
        
        public static string Label_LastHeatDate {
            get {
                // Another Label_ date caption, read each time.
                return ResourceManager.GetString("Label_LastHeatDate", resourceCulture);
            }
        }
        
        public static string GeenGezondheidVerdacht {
            get {
                // Separate from Setting_GeenGezondheidVerdacht. The two differ only by the prefix.
                return ResourceManager.GetString("GeenGezondheidVerdacht", resourceCulture);
            }
        }
        
        public static string Account {
            get {
                // A plain label lookup.
                return ResourceManager.GetString("Account", resourceCulture);
            }
        }
        
        public static string Setting_EnableVibration {
            get {
                // Setting caption, one of three sibling toggle labels.
                return ResourceManager.GetString("Setting_EnableVibration", resourceCulture);
            }
        }
        
        public static string Setting_EnableSound {
            get {
                // Distinct from Enable_notification_sound further down.
                return ResourceManager.GetString("Setting_EnableSound", resourceCulture);
            }
        }
        
        public static string Setting_EnableCowSound {
            get {
                // Distinct from Use_cow_sound_as_notification_sound.
                return ResourceManager.GetString("Setting_EnableCowSound", resourceCulture);
            }
        }
        
        public static string GeneralInformation {
            get {
                // A plain label lookup with the current culture.
                return ResourceManager.GetString("GeneralInformation", resourceCulture);
            }
        }
        
        public static string ManagementSettings {
            get {
                // Separate from Settings.
                return ResourceManager.GetString("ManagementSettings", resourceCulture);
            }
        }
        
        public static string Menu {
            get {
                // A plain label lookup through the shared manager.
                return ResourceManager.GetString("Menu", resourceCulture);
            }
        }
        
        public static string Modules {
            get {
                // Separate from the ModuleName_ keys.
                return ResourceManager.GetString("Modules", resourceCulture);
            }
        }
        
        public static string Notifications {
            get {
                // Separate from Push_notifications and Notifications_disabled.
                return ResourceManager.GetString("Notifications", resourceCulture);
            }
        }
        
        public static string Server {
            get {
                // Kept apart from Label_BradarioServer and SelectBradarioUrl, as the note on
                // Label_BradarioServer says.
                return ResourceManager.GetString("Server", resourceCulture);
            }
        }
        
        public static string Setting_AlwaysShowNotification {
            get {
                // Setting caption, resolved on its own.
                return ResourceManager.GetString("Setting_AlwaysShowNotification", resourceCulture);
            }
        }
        
        public static string Setting_GeenGezondheidVerdacht {
            get {
                // The Setting_ counterpart of GeenGezondheidVerdacht.
                return ResourceManager.GetString("Setting_GeenGezondheidVerdacht", resourceCulture);
            }
        }
        
        public static string NoHealthAlertInsideWaitingPeriodLinking {
            get {
                // Has a Setting_ counterpart with the same remaining name. The two are distinct
                // entries.
                return ResourceManager.GetString("NoHealthAlertInsideWaitingPeriodLinking", resourceCulture);
            }
        }
        
        public static string Setting_NoHealthAlertInsideWaitingPeriodLinking {
            get {
                // The Setting_ version of NoHealthAlertInsideWaitingPeriodLinking.
                return ResourceManager.GetString("Setting_NoHealthAlertInsideWaitingPeriodLinking", resourceCulture);
            }
        }
        
        public static string Setting_GroupChangeAffectsAlertPeriod {
            get {
                // Caption only. Alert-period logic is not part of this class.
                return ResourceManager.GetString("Setting_GroupChangeAffectsAlertPeriod", resourceCulture);
            }
        }
        
        public static string Alerts {
            get {
                // Plural counterpart of Alert.
                return ResourceManager.GetString("Alerts", resourceCulture);
            }
        }
        
        public static string AverageNumberOfHoursPerActivity {
            get {
                // Paired with AverageNumberOfMinutesPerActivity. They are separate keys.
                return ResourceManager.GetString("AverageNumberOfHoursPerActivity", resourceCulture);
            }
        }
        
        public static string AverageNumberOfMinutesPerActivity {
            get {
                // Separate from the hours variant.
                return ResourceManager.GetString("AverageNumberOfMinutesPerActivity", resourceCulture);
            }
        }
        
        public static string DaysBeforeCalving {
            get {
                // Distinct from DaysSinceLastBreeding.
                return ResourceManager.GetString("DaysBeforeCalving", resourceCulture);
            }
        }
        
        public static string Groups {
            get {
                // Plural counterpart of Group.
                return ResourceManager.GetString("Groups", resourceCulture);
            }
        }
        
        public static string NotLinked {
            get {
                // Distinct from NotRecognized and Notfound.
                return ResourceManager.GetString("NotLinked", resourceCulture);
            }
        }
        
        public static string Off {
            get {
                // Paired with On.
                return ResourceManager.GetString("Off", resourceCulture);
            }
        }
        
        public static string On {
            get {
                // Counterpart of Off.
                return ResourceManager.GetString("On", resourceCulture);
            }
        }
        
        public static string DaysAgo {
            get {
                // One of the four "Ago" keys, each looked up separately.
                return ResourceManager.GetString("DaysAgo", resourceCulture);
            }
        }
        
        public static string HoursAgo {
            get {
                // Separate from Hour and HoursPerDay.
                return ResourceManager.GetString("HoursAgo", resourceCulture);
            }
        }
        
        public static string MinutesAgo {
            get {
                // Distinct from LastSeenXMinutesAgo.
                return ResourceManager.GetString("MinutesAgo", resourceCulture);
            }
        }
        
        public static string SecondsAgo {
            get {
                // The last of the "Ago" keys.
                return ResourceManager.GetString("SecondsAgo", resourceCulture);
            }
        }
        
        public static string Message_CouldNotLoadNewData {
            get {
                // One of the load-failure texts, separate from the others.
                return ResourceManager.GetString("Message_CouldNotLoadNewData", resourceCulture);
            }
        }
        
        public static string LastAlertDate {
            get {
                // A plain label lookup.
                return ResourceManager.GetString("LastAlertDate", resourceCulture);
            }
        }
        
        public static string Label_LastParent {
            get {
                // Separate from Parent.
                return ResourceManager.GetString("Label_LastParent", resourceCulture);
            }
        }
        
        public static string Label_LastSyncDate {
            get {
                // Another Label_ date caption.
                return ResourceManager.GetString("Label_LastSyncDate", resourceCulture);
            }
        }
        
        public static string NavigateTo {
            get {
                // A plain label lookup with the current culture.
                return ResourceManager.GetString("NavigateTo", resourceCulture);
            }
        }
        
        public static string Message_PleaseCheckYourInternetConnection {
            get {
                // Separate from WarningCouldNotLoadDataCheckYourInternet.
                return ResourceManager.GetString("Message_PleaseCheckYourInternetConnection", resourceCulture);
            }
        }
        
        public static string Warning {
            get {
                // Distinct from Error and Alert.
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        
        public static string Days {
            get {
                // Plural counterpart of Day.
                return ResourceManager.GetString("Days", resourceCulture);
            }
        }
        
        public static string MoreOption {
            get {
                // The key is singular, "MoreOption", and must match exactly.
                return ResourceManager.GetString("MoreOption", resourceCulture);
            }
        }
        
        public static string ReloadAllData {
            get {
                // Distinct from Reload.
                return ResourceManager.GetString("ReloadAllData", resourceCulture);
            }
        }
        
        public static string UpgradeNotification_1 {
            get {
                // The numbered keys UpgradeNotification_1 and UpgradeNotification_2 are separate
                // entries. They are not joined here.
                return ResourceManager.GetString("UpgradeNotification_1", resourceCulture);
            }
        }
        
        public static string UpgradeNotification_Title {
            get {
                // Title key for the upgrade texts, read independently.
                return ResourceManager.GetString("UpgradeNotification_Title", resourceCulture);
            }
        }
        
        public static string UpgradeNotification_2 {
            get {
                // Second numbered text, resolved on its own.
                return ResourceManager.GetString("UpgradeNotification_2", resourceCulture);
            }
        }
        
        public static string TempDisplay {
            get {
                // A plain label lookup.
                return ResourceManager.GetString("TempDisplay", resourceCulture);
            }
        }
        
        public static string MilkingCows {
            get {
                // Distinct from LactatingCows.
                return ResourceManager.GetString("MilkingCows", resourceCulture);
            }
        }
        
        public static string CowEventResult_Doubt {
            get {
                // The CowEventResult_ keys are independent of the
                // FertilityStatus_Drachtigheidstest variants.
                return ResourceManager.GetString("CowEventResult_Doubt", resourceCulture);
            }
        }
        
        public static string CowEventResult_Positive {
            get {
                // A result label, resolved separately.
                return ResourceManager.GetString("CowEventResult_Positive", resourceCulture);
            }
        }
        
        public static string CowEventResult_None {
            get {
                // Distinct from None and FertilityStatus_Geen.
                return ResourceManager.GetString("CowEventResult_None", resourceCulture);
            }
        }
        
        public static string CowEventResult_Negative {
            get {
                // A result label, resolved separately.
                return ResourceManager.GetString("CowEventResult_Negative", resourceCulture);
            }
        }
        
        public static string Behaviour {
            get {
                // Separate from BehaviourAroundEvent.
                return ResourceManager.GetString("Behaviour", resourceCulture);
            }
        }
        
        public static string Setting_NotificationsTimeslotEnd {
            get {
                // Paired with Setting_NotificationsTimeslotStart. The properties are not listed in
                // start–end order, but order has no effect on lookup.
                return ResourceManager.GetString("Setting_NotificationsTimeslotEnd", resourceCulture);
            }
        }
        
        public static string Setting_NotificationsTimeslotStart {
            get {
                // Start-time caption, separate from the end one.
                return ResourceManager.GetString("Setting_NotificationsTimeslotStart", resourceCulture);
            }
        }
        
        public static string Parent {
            get {
                // Separate from Label_LastParent.
                return ResourceManager.GetString("Parent", resourceCulture);
            }
        }
        
        public static string Setting_NotificationsTimeslotEnable {
            get {
                // Distinct from Enable_notification_time_window.
                return ResourceManager.GetString("Setting_NotificationsTimeslotEnable", resourceCulture);
            }
        }
        
        public static string Invoer {
            get {
                // The key is spelled "Invoer" and is separate from Input. Each needs its own
                // resource entry.
                return ResourceManager.GetString("Invoer", resourceCulture);
            }
        }
        
        public static string Input {
            get {
                // Independent of Invoer. Neither falls back to the other.
                return ResourceManager.GetString("Input", resourceCulture);
            }
        }
        
        public static string Linking {
            get {
                // Counterpart of Delinking.
                return ResourceManager.GetString("Linking", resourceCulture);
            }
        }
        
        public static string Delinking {
            get {
                // Read independently of Linking.
                return ResourceManager.GetString("Delinking", resourceCulture);
            }
        }
        
        public static string MsgNumberOfLicensesExceeded {
            get {
                // A message key read as a plain string.
                return ResourceManager.GetString("MsgNumberOfLicensesExceeded", resourceCulture);
            }
        }
        
        public static string LinkingSensor {
            get {
                // Separate from LinkingCow and LinkToCow.
                return ResourceManager.GetString("LinkingSensor", resourceCulture);
            }
        }
        
        public static string LinkingCow {
            get {
                // Distinct from LinkingSensor.
                return ResourceManager.GetString("LinkingCow", resourceCulture);
            }
        }
        
        public static string LinkToCow {
            get {
                // Separate from LinkCowNumber.
                return ResourceManager.GetString("LinkToCow", resourceCulture);
            }
        }
        
        public static string Agree {
            get {
                // A plain label lookup.
                return ResourceManager.GetString("Agree", resourceCulture);
            }
        }
        
        public static string Cancelled {
            get {
                // Distinct from Cancel.
                return ResourceManager.GetString("Cancelled", resourceCulture);
            }
        }
        
        public static string LinkCowNumber {
            get {
                // Paired with DelinkCowNumber.
                return ResourceManager.GetString("LinkCowNumber", resourceCulture);
            }
        }
        
        public static string DelinkCowNumber {
            get {
                // Counterpart of LinkCowNumber.
                return ResourceManager.GetString("DelinkCowNumber", resourceCulture);
            }
        }
        
        public static string Placeholder_SearchAnimalOrSensor {
            get {
                // Distinct from Placeholder_SearchAnimalNumber.
                return ResourceManager.GetString("Placeholder_SearchAnimalOrSensor", resourceCulture);
            }
        }
        
        public static string LinkingFailed {
            get {
                // Paired with DelinkingFailed.
                return ResourceManager.GetString("LinkingFailed", resourceCulture);
            }
        }
        
        public static string Succeeded {
            get {
                // A plain label lookup.
                return ResourceManager.GetString("Succeeded", resourceCulture);
            }
        }
        
        public static string FromSensor {
            get {
                // Paired with ToSensor.
                return ResourceManager.GetString("FromSensor", resourceCulture);
            }
        }
        
        public static string ToSensor {
            get {
                // Counterpart of FromSensor.
                return ResourceManager.GetString("ToSensor", resourceCulture);
            }
        }
        
        public static string DelinkingFailed {
            get {
                // Counterpart of LinkingFailed.
                return ResourceManager.GetString("DelinkingFailed", resourceCulture);
            }
        }
        
        public static string Name {
            get {
                // A plain label lookup.
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        public static string Scan {
            get {
                // Read fresh on each access.
                return ResourceManager.GetString("Scan", resourceCulture);
            }
        }
        
        public static string Notfound {
            get {
                // The key is "Notfound" with a lowercase f. Case-sensitive matching means
                // "NotFound" would return null.
                return ResourceManager.GetString("Notfound", resourceCulture);
            }
        }
        
        public static string DaysSinceLastBreeding {
            get {
                // Distinct from Setting_CloseUpDaysSinceLastBreeding.
                return ResourceManager.GetString("DaysSinceLastBreeding", resourceCulture);
            }
        }
        
        public static string CowEvents {
            get {
                // Separate from CowDetails.
                return ResourceManager.GetString("CowEvents", resourceCulture);
            }
        }
        
        public static string CowDetails {
            get {
                // A plain label lookup.
                return ResourceManager.GetString("CowDetails", resourceCulture);
            }
        }
        
        public static string Label_LastInseminationDate {
            get {
                // Another Label_ date caption.
                return ResourceManager.GetString("Label_LastInseminationDate", resourceCulture);
            }
        }
        
        public static string FindMyCow {
            get {
                // Distinct from FindMyCowRequiresUsbPermission and
                // NoFindMyCowCommandsAreActiveYes.
                return ResourceManager.GetString("FindMyCow", resourceCulture);
            }
        }
        
        public static string EmptyCompaniesList {
            get {
                // Separate from CompanyList.
                return ResourceManager.GetString("EmptyCompaniesList", resourceCulture);
            }
        }
        
        public static string Label_PregnancyDate {
            get {
                // Another Label_ date caption.
                return ResourceManager.GetString("Label_PregnancyDate", resourceCulture);
            }
        }
        
        public static string Label_RegistrationNumber {
            get {
                // A plain label lookup.
                return ResourceManager.GetString("Label_RegistrationNumber", resourceCulture);
            }
        }
        
        public static string Setting_ManageNotifications {
            get {
                // Distinct from Open_notification_settings.
                return ResourceManager.GetString("Setting_ManageNotifications", resourceCulture);
            }
        }
        
        public static string Open_notification_settings {
            get {
                // Underscored keys like this one are matched exactly, underscores included.
                return ResourceManager.GetString("Open_notification_settings", resourceCulture);
            }
        }
        
        public static string Notifications_disabled {
            get {
                // Separate from Unsubscribed_from_notifications.
                return ResourceManager.GetString("Notifications_disabled", resourceCulture);
            }
        }
        
        public static string Notification_settings_are_synchronized {
            get {
                // A message key read as a plain string.
                return ResourceManager.GetString("Notification_settings_are_synchronized", resourceCulture);
            }
        }
        
        public static string Push_notifications {
            get {
                // Distinct from Notifications.
                return ResourceManager.GetString("Push_notifications", resourceCulture);
            }
        }
        
        public static string Time {
            get {
                // Separate from StartTime.
                return ResourceManager.GetString("Time", resourceCulture);
            }
        }
        
        public static string Enable_notification_time_window {
            get {
                // Distinct from Setting_NotificationsTimeslotEnable.
                return ResourceManager.GetString("Enable_notification_time_window", resourceCulture);
            }
        }
        
        public static string I_want_to_receive_notifications_between {
            get {
                // Returned unchanged. Whether the "between" text is joined with the separate "and"
                // key is up to callers.
                return ResourceManager.GetString("I_want_to_receive_notifications_between", resourceCulture);
            }
        }
        
        public static string Sound {
            get {
                // Distinct from Setting_EnableSound.
                return ResourceManager.GetString("Sound", resourceCulture);
            }
        }
        
        public static string Enable_notification_sound {
            get {
                // Separate from Setting_EnableSound.
                return ResourceManager.GetString("Enable_notification_sound", resourceCulture);
            }
        }
        
        public static string Use_cow_sound_as_notification_sound {
            get {
                // Distinct from Setting_EnableCowSound.
                return ResourceManager.GetString("Use_cow_sound_as_notification_sound", resourceCulture);
            }
        }
        
        public static string Heat {
            get {
                // Separate from CowEvent_Heat and HeatAlerts.
                return ResourceManager.GetString("Heat", resourceCulture);
            }
        }
        
        public static string Enable_heat_notifications {
            get {
                // One of the Enable_ toggle captions.
                return ResourceManager.GetString("Enable_heat_notifications", resourceCulture);
            }
        }
        
        public static string Minimal_heat_level {
            get {
                // Paired with Minimal_health_level.
                return ResourceManager.GetString("Minimal_heat_level", resourceCulture);
            }
        }
        
        public static string Health {
            get {
                // Separate from ModuleName_Health.
                return ResourceManager.GetString("Health", resourceCulture);
            }
        }
        
        public static string Enable_health_notifications {
            get {
                // Distinct from Enable_temperature_notifications.
                return ResourceManager.GetString("Enable_health_notifications", resourceCulture);
            }
        }
        
        public static string Enable_temperature_notifications {
            get {
                // A separate Enable_ caption.
                return ResourceManager.GetString("Enable_temperature_notifications", resourceCulture);
            }
        }
        
        public static string Minimal_health_level {
            get {
                // Counterpart of Minimal_heat_level.
                return ResourceManager.GetString("Minimal_health_level", resourceCulture);
            }
        }
        
        public static string Show_notifications_only_for_certain_cow_groups {
            get {
                // Paired with Receive_notifications_for_only_these_groups.
                return ResourceManager.GetString("Show_notifications_only_for_certain_cow_groups", resourceCulture);
            }
        }
        
        public static string Receive_notifications_for_only_these_groups {
            get {
                // Read independently of the show-only caption.
                return ResourceManager.GetString("Receive_notifications_for_only_these_groups", resourceCulture);
            }
        }
        
        public static string Label_System {
            get {
                // Separate from SystemStatus and SystemAlerts.
                return ResourceManager.GetString("Label_System", resourceCulture);
            }
        }
        
        public static string Enable_system_notifications {
            get {
                // An Enable_ caption, resolved on its own.
                return ResourceManager.GetString("Enable_system_notifications", resourceCulture);
            }
        }
        
        public static string and {
            get {
                // Both the property and the key are lowercase "and". Changing the case on only one
                // side breaks the lookup.
                return ResourceManager.GetString("and", resourceCulture);
            }
        }
        
        public static string Unsubscribed_from_notifications {
            get {
                // Distinct from Notifications_disabled.
                return ResourceManager.GetString("Unsubscribed_from_notifications", resourceCulture);
            }
        }
        
        public static string PushNotificationSettingsWarningHeat {
            get {
                // Paired with the health and without-info warnings. These are three separate keys.
                return ResourceManager.GetString("PushNotificationSettingsWarningHeat", resourceCulture);
            }
        }
        
        public static string PushNotificationSettingsWarningWithoutInfo {
            get {
                // Resolved independently of the heat and health variants.
                return ResourceManager.GetString("PushNotificationSettingsWarningWithoutInfo", resourceCulture);
            }
        }
        
        public static string PushNotificationSettingsWarningHealth {
            get {
                // A separate warning key.
                return ResourceManager.GetString("PushNotificationSettingsWarningHealth", resourceCulture);
            }
        }
        
        public static string All {
            get {
                // Distinct from AllCows.
                return ResourceManager.GetString("All", resourceCulture);
            }
        }
        
        public static string HasNotReceivedCommand {
            get {
                // Separate from CommandHasExpired.
                return ResourceManager.GetString("HasNotReceivedCommand", resourceCulture);
            }
        }
        
        public static string CommandHasExpired {
            get {
                // A message key, read fresh on each access.
                return ResourceManager.GetString("CommandHasExpired", resourceCulture);
            }
        }
        
        public static string NewCommands {
            get {
                // Distinct from CommandsSentSuccessfully.
                return ResourceManager.GetString("NewCommands", resourceCulture);
            }
        }
        
        public static string CommandsSentSuccessfully {
            get {
                // A message key read as a plain string.
                return ResourceManager.GetString("CommandsSentSuccessfully", resourceCulture);
            }
        }
        
        public static string Defaults {
            get {
                // A plain label lookup.
                return ResourceManager.GetString("Defaults", resourceCulture);
            }
        }
        
        public static string Done {
            get {
                // Distinct from DoneAtX.
                return ResourceManager.GetString("Done", resourceCulture);
            }
        }
        
        public static string DoneAtX {
            get {
                // Returned unchanged. No value is inserted by this getter.
                return ResourceManager.GetString("DoneAtX", resourceCulture);
            }
        }
        
        public static string DurationInHours {
            get {
                // Separate from Duration and HoursPerDay.
                return ResourceManager.GetString("DurationInHours", resourceCulture);
            }
        }
        
        public static string EditReasons {
            get {
                // Distinct from Reasons.
                return ResourceManager.GetString("EditReasons", resourceCulture);
            }
        }
        
        public static string Example {
            get {
                // A plain label lookup.
                return ResourceManager.GetString("Example", resourceCulture);
            }
        }
        
        public static string Green {
            get {
                // A plain label lookup.
                return ResourceManager.GetString("Green", resourceCulture);
            }
        }
        
        public static string High {
            get {
                // Paired with Low.
                return ResourceManager.GetString("High", resourceCulture);
            }
        }
        
        public static string LastSeenNearRouterX {
            get {
                // Separate from NearRouterX and LastSeenNearXYMinutesAgo.
                return ResourceManager.GetString("LastSeenNearRouterX", resourceCulture);
            }
        }
        
        public static string LastSeenNearXYMinutesAgo {
            get {
                // Distinct from LastSeenXMinutesAgo.
                return ResourceManager.GetString("LastSeenNearXYMinutesAgo", resourceCulture);
            }
        }
        
        public static string LastSeenXMinutesAgo {
            get {
                // Separate from MinutesAgo.
                return ResourceManager.GetString("LastSeenXMinutesAgo", resourceCulture);
            }
        }
        
        public static string Locator {
            get {
                // Separate from ConnectLocator and LocatorIsDisconnected.
                return ResourceManager.GetString("Locator", resourceCulture);
            }
        }
        
        public static string LocatorUpdateProgress {
            get {
                // A message key read as a plain string.
                return ResourceManager.GetString("LocatorUpdateProgress", resourceCulture);
            }
        }
        
        public static string LongPressAnimalsInTheLocatorScreenToMarkThemAsDone {
            get {
                // The long key must match the resource entry character for character.
                return ResourceManager.GetString("LongPressAnimalsInTheLocatorScreenToMarkThemAsDone", resourceCulture);
            }
        }
        
        public static string Low {
            get {
                // Counterpart of High.
                return ResourceManager.GetString("Low", resourceCulture);
            }
        }
        
        public static string NearRouterX {
            get {
                // Distinct from LastSeenNearRouterX.
                return ResourceManager.GetString("NearRouterX", resourceCulture);
            }
        }
        
        public static string Reason {
            get {
                // Singular counterpart of Reasons.
                return ResourceManager.GetString("Reason", resourceCulture);
            }
        }
        
        public static string Reasons {
            get {
                // Plural counterpart of Reason.
                return ResourceManager.GetString("Reasons", resourceCulture);
            }
        }
        
        public static string SelectCowsToAdd {
            get {
                // A plain label lookup.
                return ResourceManager.GetString("SelectCowsToAdd", resourceCulture);
            }
        }
        
        public static string Send {
            get {
                // A plain label lookup.
                return ResourceManager.GetString("Send", resourceCulture);
            }
        }
        
        public static string Sensitivity {
            get {
                // Read fresh on each access.
                return ResourceManager.GetString("Sensitivity", resourceCulture);
            }
        }
        
        public static string ShouldStartInXMinutes {
            get {
                // Returned unchanged from the resources.
                return ResourceManager.GetString("ShouldStartInXMinutes", resourceCulture);
            }
        }
        
        public static string ShowGroupName {
            get {
                // Separate from Group.
                return ResourceManager.GetString("ShowGroupName", resourceCulture);
            }
        }
        
        public static string StartDate {
            get {
                // Paired with StartTime.
                return ResourceManager.GetString("StartDate", resourceCulture);
            }
        }
        
        public static string StartTime {
            get {
                // Distinct from Time.
                return ResourceManager.GetString("StartTime", resourceCulture);
            }
        }
        
        public static string Undo {
            get {
                // A plain label lookup.
                return ResourceManager.GetString("Undo", resourceCulture);
            }
        }
        
        public static string WarningCouldNotLoadDataCheckYourInternet {
            get {
                // Separate from Message_PleaseCheckYourInternetConnection.
                return ResourceManager.GetString("WarningCouldNotLoadDataCheckYourInternet", resourceCulture);
            }
        }
        
        public static string ConnectLocator {
            get {
                // Distinct from LocatorIsDisconnected.
                return ResourceManager.GetString("ConnectLocator", resourceCulture);
            }
        }
        
        public static string Continue {
            get {
                // A plain label lookup.
                return ResourceManager.GetString("Continue", resourceCulture);
            }
        }
        
        public static string NoFindMyCowCommandsAreActiveYes {
            get {
                // The key ends in "Yes" and must be spelled exactly so.
                return ResourceManager.GetString("NoFindMyCowCommandsAreActiveYes", resourceCulture);
            }
        }
        
        public static string FindMyCowRequiresUsbPermission {
            get {
                // A message key read as a plain string.
                return ResourceManager.GetString("FindMyCowRequiresUsbPermission", resourceCulture);
            }
        }
        
        public static string AnimalGroup {
            get {
                // Separate from Group and Groups.
                return ResourceManager.GetString("AnimalGroup", resourceCulture);
            }
        }
        
        public static string SignalStrength {
            get {
                // A plain label lookup.
                return ResourceManager.GetString("SignalStrength", resourceCulture);
            }
        }
        
        public static string LocatorIsDisconnected {
            get {
                // Distinct from ConnectLocator.
                return ResourceManager.GetString("LocatorIsDisconnected", resourceCulture);
            }
        }
        
        public static string SystemAlerts {
            get {
                // Separate from SystemStatus.
                return ResourceManager.GetString("SystemAlerts", resourceCulture);
            }
        }
        
        public static string Background {
            get {
                // A plain label lookup.
                return ResourceManager.GetString("Background", resourceCulture);
            }
        }
        
        public static string Messages {
            get {
                // Distinct from Notifications.
                return ResourceManager.GetString("Messages", resourceCulture);
            }
        }
        
        public static string DoYouWantToSaveChanges {
            get {
                // A prompt key read with the current culture.
                return ResourceManager.GetString("DoYouWantToSaveChanges", resourceCulture);
            }
        }
        
        public static string Setting_ShowHeatAlertsForPregnantM {
            get {
                // The M and Y suffixes make these two separate keys. Each needs its own resource
                // entry.
                return ResourceManager.GetString("Setting_ShowHeatAlertsForPregnantM", resourceCulture);
            }
        }
        
        public static string Setting_ShowHeatAlertsForPregnantY {
            get {
                // The Y counterpart of the previous key.
                return ResourceManager.GetString("Setting_ShowHeatAlertsForPregnantY", resourceCulture);
            }
        }
        
        public static string Setting_MinSuspiciousHealthDurationD {
            get {
                // The D, M and Y variants are three separate keys that differ only in the last
                // letter.
                return ResourceManager.GetString("Setting_MinSuspiciousHealthDurationD", resourceCulture);
            }
        }
        
        public static string Setting_MinSuspiciousHealthDurationM {
            get {
                // The M variant of the duration caption.
                return ResourceManager.GetString("Setting_MinSuspiciousHealthDurationM", resourceCulture);
            }
        }
        
        public static string Setting_MinSuspiciousHealthDurationY {
            get {
                // The Y variant, resolved on its own.
                return ResourceManager.GetString("Setting_MinSuspiciousHealthDurationY", resourceCulture);
            }
        }
        
        public static string Setting_NoHeatAlertsAfterInseminationOrHeatEventM {
            get {
                // Paired with the Y variant. The keys differ only in the final letter.
                return ResourceManager.GetString("Setting_NoHeatAlertsAfterInseminationOrHeatEventM", resourceCulture);
            }
        }
        
        public static string Setting_NoHeatAlertsAfterInseminationOrHeatEventY {
            get {
                // The last accessor. It resolves like every other property: exact key, current
                // resourceCulture, fallback to the neutral set.
                return ResourceManager.GetString("Setting_NoHeatAlertsAfterInseminationOrHeatEventY", resourceCulture);
            }
        }
    }
}
