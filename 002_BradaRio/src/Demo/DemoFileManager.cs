/*
 * Loads demo data from JSON files embedded in the assembly that holds BradaRio.App and
 * deserializes them with Json.NET. The filename templates contain placeholders (cowId, groupId,
 * eventName), which the helper methods replace before GetFile builds the manifest resource name. A
 * missing resource is logged and returns null, and any other failure is rethrown with the file
 * name attached.
 */
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Splat;

namespace Demo
{
    public static class DemoFileManager
    {
        // Here we get the assembly, name, and path so that we can load the file, read the json, and convert that to an object
        private static readonly Assembly _assembly = typeof(BradaRio.App).GetTypeInfo().Assembly;
        private static readonly string _assemblyName = _assembly.GetName().Name;
        private static readonly string _path = "Demo.Files";

        static public class FilenameTemplates
        {
            public static string AllAnimals = "Get_animals";

            /// <summary>
            /// Only the exact-case token cowId is replaced, so for cow 42 this becomes
            /// 42_events_Get_animals_cowid_events, with the lowercase cowid left as is.
            /// </summary>
            public static string Events = "cowId_events_Get_animals_cowid_events";

            public static string Activity = "cowId_Activity_Get_animals_cowid_behaviour_activity";
            public static string DayBehaviour = "cowId_Daybehaviour_Get_animals_cowid_behaviour_day";
            public static string HourBehaviour = "cowId_Hourbehaviour_Get_animals_cowid_behaviour_hour";
            public static string Temperature = "cowId_Temperature_Get_animals_cowid_temperatures";

            public static string Transitionbehavior = "cowId_Transitionbehavior";

            public static string NutritionCow = "cowId_Nutrition";
            public static string NutritionGroupOverviewDay = "Get_Nutrition_groupOverview_groupId_day";
            public static string NutritionGroupOverviewHour = "Get_Nutrition_groupOverview_groupId_hour";
            public static string NutritionBehaviourAroundEvent = "Get_Nutrition_behaviourAroundEvent_eventName_5H";

            public static string Alerts = "Get_Alerts";
            public static string TransitionAlerts = "Get_transitionAlerts";
            public static string GroupAlerts = "Get_groupAlerts";

            public static string Settings = "Settings";
        }

        public static T GetCowFile<T>(string fileName, long cowId) where T : class
        {
            // Replace swaps every occurrence of the token and returns a new string, so the
            // template field itself stays unchanged.
            fileName = fileName.Replace("cowId", cowId.ToString());
            return GetFile<T>(fileName);
        }

        public static T GetGroupFile<T>(string fileName, long groupId) where T : class
        {
            fileName = fileName.Replace("groupId", groupId.ToString());
            return GetFile<T>(fileName);
        }

        public static T GetEventTypeFile<T>(string fileName, string eventName) where T : class
        {
            // A null eventName throws here, outside the try block, so that exception is not
            // wrapped.
            fileName = fileName.Replace("eventName", eventName.ToString());
            return GetFile<T>(fileName);
        }

        public static T GetFile<T>(string fileName) where T : class
        {
            try
            {
                // For an assembly named A and the file Settings, the name is
                // A.Demo.Files.Settings, and it must match the embedded resource name exactly.
                var resourceName = _assemblyName + "." + _path + "." + fileName;

                using var stream = _assembly.GetManifestResourceStream(resourceName);

                // A missing resource yields null rather than an exception, so callers must handle
                // a null result.
                if (stream == null)
                {

                    LogHost.Default.Debug("Embedded demo file notfound: " + resourceName, "GetFile");

                    return null;
                }

                using var reader = new StreamReader(stream);

                // Return from JSON to type
                return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
            }
            catch (System.Exception e)
            {
                // Stream and deserialization errors are wrapped with the file name, and the
                // original exception is kept as the inner exception.
                throw new System.Exception("error while getting Demo-file: " + fileName, e);
            }
        }
    }
}
