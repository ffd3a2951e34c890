#define EndUserLocalization

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Windows.Forms;

namespace C1.FenleVel.Localization
{
    internal static class StringsManager
    {
        #region Constants (4)

        internal const string c_ResourceManagerPropertyName = "ResourceManager";
        internal const string c_UICulturePropertyName = "UICulture";
        internal const string c_LocalizeFolderName = "C1LocalizedResources";
        internal const string c_StringsClassName = "Strings";
        #endregion

        #region Static fields (6)

        static MethodInfo s_InternalGetSatelliteAssemblyMI;
        static Dictionary<Type, Dictionary<CultureInfo, ResourceSet>> s_ResourceSets;
        static bool s_SkipUserResources;
        static Type s_StringsType;
        static PropertyInfo s_CultureInfoPI;
        static PropertyInfo s_ResourceManagerPI;
        #endregion

        #region Constructors (1)

        static StringsManager()
        {
            BindingFlags bf = BindingFlags.Instance | BindingFlags.NonPublic;
            s_InternalGetSatelliteAssemblyMI = typeof(Assembly).GetMethod("InternalGetSatelliteAssembly", bf
                , null, new[] { typeof(CultureInfo), typeof(Version), typeof(bool) }, null);

            s_ResourceSets = new Dictionary<Type, Dictionary<CultureInfo, ResourceSet>>();

            // initializing s_StringsType
            Assembly thisAssembly = Assembly.GetExecutingAssembly();
            s_StringsType = null;
            Type[] typeList = null;
            try
            {
                typeList = thisAssembly.GetTypes();
            }
            catch (ReflectionTypeLoadException rtle)
            {
                typeList = rtle.Types;
            }
            catch (Exception)
            {
                throw;
            }
            foreach (Type type in typeList)
            {
                if (type != null && type.IsClass && type.Name == c_StringsClassName)
                {
                    s_ResourceManagerPI = type.GetProperty(c_ResourceManagerPropertyName, BindingFlags.Static | BindingFlags.Public);
                    if (s_ResourceManagerPI != null && s_ResourceManagerPI.PropertyType == typeof(ResourceManager) && s_ResourceManagerPI.CanRead)
                    {
                        s_CultureInfoPI = type.GetProperty(c_UICulturePropertyName, BindingFlags.Static | BindingFlags.Public);
                        if (s_CultureInfoPI != null && s_CultureInfoPI.PropertyType == typeof(CultureInfo) && s_CultureInfoPI.CanRead)
                        {
                            s_StringsType = type;
                            break;
                        }
                    }
                }
            }
        }

        #endregion

        #region Static methods (17)

        // Private Methods (9) 

        static CultureInfo GetCurrentCulture(Type stringsType)
        {
            // first will check the strings with UICultureProperty (which may be changed by the user)
            PropertyInfo cultureInfoPI = stringsType.GetProperty(c_UICulturePropertyName, BindingFlags.Static | BindingFlags.Public);
            if (cultureInfoPI != null && cultureInfoPI.PropertyType == typeof(CultureInfo) && cultureInfoPI.CanRead)
            {
                return (CultureInfo)cultureInfoPI.GetValue(null, null);
            }
            else if (s_CultureInfoPI != null)
            {
                return (CultureInfo)s_CultureInfoPI.GetValue(null, null);
            }
            return null;
        }

        static void GetInfo(Type stringsType, out ResourceManager userResourceManager, out ResourceManager internalResourceManager)
        {
            // first will check the strings with ResourceManager (which may be changed by the user)
            PropertyInfo resourceManagerPI = stringsType.GetProperty(c_ResourceManagerPropertyName, BindingFlags.Static | BindingFlags.Public);
            if (resourceManagerPI != null && resourceManagerPI.PropertyType == typeof(ResourceManager) && resourceManagerPI.CanRead)
            {
                userResourceManager = (ResourceManager)resourceManagerPI.GetValue(null, null);
            }
            else if (s_ResourceManagerPI != null)
            {
                userResourceManager = (ResourceManager)s_ResourceManagerPI.GetValue(null, null);
            }
            else
            {
                userResourceManager = null;
            }

            // internal resource manager
            internalResourceManager = null;
            string[] resNames = stringsType.Assembly.GetManifestResourceNames();
            string resToFind = stringsType.FullName + ".resources";
            foreach (string name in resNames)
            {
                if (name.EndsWith(resToFind))
                {
                    // localizer found
                    internalResourceManager = new ResourceManager(name.Substring(0, name.Length - 10), stringsType.Assembly);
                    break;
                }
            }
        }

        static Assembly GetSatelliteAssembly(Assembly assembly, CultureInfo culture)
        {
            if (s_InternalGetSatelliteAssemblyMI == null)
                return null;
            return (Assembly)s_InternalGetSatelliteAssemblyMI.Invoke(assembly, new object[] { culture, null, false });
        }

        static Stream GetResourceStream(Assembly entryAssembly, CultureInfo cultureInfo, string folderName)
        {
            Assembly thisAssembly = Assembly.GetExecutingAssembly();
            StringBuilder streamName = new StringBuilder(entryAssembly.GetName().Name + ".");
            if (folderName != null)
            {
                streamName.Append(folderName + ".");
            }

            streamName.Append(thisAssembly.GetName().Name + ".");

            if (cultureInfo != CultureInfo.InvariantCulture)
            {
                streamName.Append(cultureInfo.Name + ".");
            }
            streamName.Append("resources");
            Stream stream = entryAssembly.GetManifestResourceStream(streamName.ToString());
            if (stream == null)
            {
                Assembly satelliteAssembly = GetSatelliteAssembly(entryAssembly, cultureInfo);
                if (satelliteAssembly != null)
                {
                    stream = satelliteAssembly.GetManifestResourceStream(streamName.ToString());
                }
            }
            return stream;
        }

        static ResourceSet GetDefaultResourceSet(Type stringsType, CultureInfo cultureInfo)
        {
            ResourceSet resourceSet;
            Dictionary<CultureInfo, ResourceSet> dict;
            lock (s_ResourceSets)
            {
                if (s_ResourceSets.TryGetValue(stringsType, out dict))
                {
                    lock (dict)
                    {
                        if (dict.TryGetValue(cultureInfo, out resourceSet))
                        {
                            return resourceSet;
                        }
                    }
                }
                else
                {
                    dict = new Dictionary<CultureInfo, ResourceSet>();
                    s_ResourceSets.Add(stringsType, dict);
                }
            }
            Assembly entryAssembly = Assembly.GetEntryAssembly();
            if (entryAssembly == null)
                return null;

            Stream stream = GetResourceStream(entryAssembly, cultureInfo, c_LocalizeFolderName);
            if (stream == null)
            {
                stream = GetResourceStream(entryAssembly, cultureInfo, null);
            }

            if (stream == null)
            {
                lock (dict)
                {
                    dict[cultureInfo] = null;
                }
                return null;
            }
            resourceSet = new ResourceSet(stream);
            lock (dict)
            {
                dict[cultureInfo] = resourceSet;
            }
            return resourceSet;
        }

        static CultureInfo GetParent(CultureInfo ci)
        {
            if (ci == null)
            {
                return null;
            }
            CultureInfo parent = ci.Parent;
            if (ci.Equals(parent))
            {
                return null;
            }
            return parent;
        }

        static bool IsParentFor(CultureInfo ci1, CultureInfo ci2)
        {
            CultureInfo parent = ci2;
            do
            {
                parent = GetParent(parent);
                if (parent == null)
                {
                    return false;
                }
                if (parent.Name == ci1.Name)
                {
                    return true;
                }
            }
            while (parent != CultureInfo.InvariantCulture);
            return false;
        }

        static object GetNestedObject(object c, string memberName)
        {
            Type type = c.GetType();
            FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            foreach (FieldInfo fi in fields)
            {
                string name = fi.Name;
                if (name.StartsWith("m_"))
                    name = name.Substring(2);
                if (name == memberName)
                {
                    return fi.GetValue(c);
                }
            }
            PropertyInfo[] properties = type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            foreach (PropertyInfo pi in properties)
            {
                string name = pi.Name;
                if (name.StartsWith("m_"))
                    name = name.Substring(2);
                if (name == memberName)
                {
                    return pi.GetValue(c, null);
                }
            }
            return null;
        }

        static void SetPropertyValue(object c, string memberName, object value)
        {
            PropertyInfo[] properties = c.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
            foreach (PropertyInfo pi in properties)
            {
                if (pi.CanWrite && pi.Name == memberName)
                {
                    pi.SetValue(c, value, null);
                    return;
                }
            }
        }

        // Public Methods (8) 

        /// <summary>
        /// Gets the value indicating whether to use embedded resources (to initialize resource manager we need only type name) or to use assembly loading with satellite assemblies
        /// </summary>
        public static bool SkipUserResources
        {
            get
            {
                return s_SkipUserResources;
            }
            set
            {
                s_SkipUserResources = value;
            }
        }

        public static string GetCustomString(Type stringsType, string resourceName, string defaultValue)
        {
            return GetCustomString(stringsType, resourceName, defaultValue, GetCurrentCulture(stringsType));
        }

        public static string GetCustomString(Type stringsType, string resourceName, string defaultValue, CultureInfo culture)
        {
            string value = null;
            CultureInfo cultureInfo;
            CultureInfo ci = culture;
            ResourceManager userResourceManager, internalResourceManager;
            GetInfo(stringsType, out userResourceManager, out internalResourceManager);

            if (!SkipUserResources)
            {
                if (userResourceManager != null)
                {
                    try
                    {
                        value = userResourceManager.GetString(resourceName, ci);
                    }
                    catch
                    {
                        value = null;
                    }
                    if (value != null) return value;
                }

                cultureInfo = ci;
                while (cultureInfo != null)
                {
                    ResourceSet resourceSet = GetDefaultResourceSet(stringsType, cultureInfo);
                    if (resourceSet != null)
                    {
                        value = resourceSet.GetString(resourceName);
                        if (value != null) return value;
                    }
                    if (cultureInfo == CultureInfo.InvariantCulture)
                    {
                        break;
                    }
                    cultureInfo = GetParent(cultureInfo);
                }
            }

            cultureInfo = ci;
            if (cultureInfo != null && internalResourceManager != null)
            {
                do
                {
                    value = internalResourceManager.GetString(cultureInfo.Name + "." + resourceName);
                    cultureInfo = GetParent(cultureInfo);
                } while (value == null && cultureInfo != null && cultureInfo != CultureInfo.InvariantCulture);
                if (value != null)
                {
                    return value;
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Retieves the cached resource for the specified resource name in a resource set for a particular culture.
        /// This could be a main string resource or a JavaScript, HTML, or CSS string that is embedded as a resource.
        /// If the requested culture is not found the method tries to find the localization for the parent culture.
        /// If the localization is not found this way value from resource for culture based on English language is used.
        /// If such resource is not found the invariant culture localization is used.
        /// If this resource is not found the defaultValue is returned.
        /// </summary>
        /// <param name="type">The type of the class containing string resources generated by resgen from the .resx files.</param>
        /// <param name="resourceName">The name of the resource to retrieve.</param>
        /// <param name="defaultValue">The string value in the language of programming.</param>
        /// <param name="culture">An object that represents the culture for which the resource is localized.</param>
        /// <returns>The value of the resource localized for the specified culture.</returns>
        public static string GetString(Type type, string resourceName, string defaultValue, CultureInfo culture)
        {
#if (EndUserLocalization)
            if (culture == null)
                return GetCustomString(type, resourceName, defaultValue);
#endif
            return GetCustomString(type, resourceName, defaultValue, culture);
        }

        /// <summary>
        /// Retieves the cached resource for the specified method name in a resource set for current culture.
        /// If the required language is not found the method tries to find the localization for the parent culture
        /// If the localization is not exists the current language value is returned.
        /// Method name is used as a resource name in Strings.txt file. 
        /// The "get_" or "set_" prefix in the method name is omited.
        /// Also the name of the declaring class is added as a prefix to the resource name:
        /// for example if the method name is set_Top in the Padding class resorce name would be Padding.Top.
        /// </summary>
        /// <param name="mi">The method info of current method.</param>
        /// <param name="defaultValue">The string value in the language of programming.</param>
        /// <returns>The value of the resource localized for the specified culture.</returns>
        public static string GetString(MethodBase mi, string defaultValue)
        {
            StringBuilder memberName = new StringBuilder(mi.Name.Substring(4));
            Type type = mi.DeclaringType;
            while (type.DeclaringType != null)
            {
                memberName.Insert(0, ".");
                memberName.Insert(0, type.Name);
                type = type.DeclaringType;
            }
            return GetCustomString(type, memberName.ToString(), defaultValue);
        }
      
        public static void LocalizeControl(Type stringsType, Control control, Type type, CultureInfo culture)
        {
            LocalizeControl(stringsType, control, "Forms." + type.Name, culture);
        }

        /// <summary>
        /// Localizes all control strings in resource strings with the current language set.
        /// </summary>
        /// <param name="stringsType">The type of the class containing string resources generated by resgen from the .resx files.</param>
        /// <param name="control">The control to localize.</param>
        /// <param name="type">The type of the control parent form.</param>
        public static void LocalizeControl(Type stringsType, Control control, Type type)
        {
            LocalizeControl(stringsType, control, "Forms." + type.Name);
        }



        /// <summary>
        /// Localizes all control caption properties starting with <paramref name="resourceStringsPrefix"/>
        /// in resource strings with the specified localization <paramref name="culture"/>.
        /// </summary>
        /// <param name="stringsType">The type of the class containing string resources generated by resgen from the .resx files.</param>
        /// <param name="control">The control to localize.</param>
        /// <param name="resourceStringsPrefix">The prefix of all control strings to localize.</param>
        /// <param name="culture">An object that represents the culture for which the resource is localized.</param>
        public static void LocalizeControl(Type stringsType, Control control, string resourceStringsPrefix, CultureInfo culture)
        {
#if (EndUserLocalization)
            if (culture == null)
                return;
#endif
            ResourceManager userResourceManager, internalResourceManager;
            GetInfo(stringsType, out userResourceManager, out internalResourceManager);
            Dictionary<string, string> resDict = new Dictionary<string, string>();

            resourceStringsPrefix += ".";

            if (!SkipUserResources)
            {
                CultureInfo cultureInfo;
                // collect all resources from user resource manager
                ResourceManager resMgr = userResourceManager;
                if (resMgr != null)
                {
                    cultureInfo = culture;
                    do
                    {
                        ResourceSet set = resMgr.GetResourceSet(cultureInfo, true, false);
                        if (set != null)
                        {
                            foreach (DictionaryEntry res in set)
                            {
                                string key = res.Key as string;
                                if (key != null)
                                {
                                    string value = res.Value as string;
                                    if (value != null && key.StartsWith(resourceStringsPrefix) && !resDict.ContainsKey(key))
                                    {
                                        resDict.Add(key, value);
                                    }
                                }
                            }
                        }
                        cultureInfo = GetParent(cultureInfo);
                    } while (cultureInfo != null && cultureInfo != CultureInfo.InvariantCulture);
                }

                // collect all resources from custom strings resource sets
                cultureInfo = culture;

                while (cultureInfo != null)
                {
                    ResourceSet set = GetDefaultResourceSet(stringsType, cultureInfo);
                    if (set != null)
                    {
                        foreach (DictionaryEntry res in set)
                        {
                            string key = res.Key as string;
                            if (key != null)
                            {
                                string value = res.Value as string;
                                if (value != null && key.StartsWith(resourceStringsPrefix) && !resDict.ContainsKey(key))
                                {
                                    resDict.Add(key, value);
                                }
                            }
                        }
                    }
                    if (cultureInfo == CultureInfo.InvariantCulture)
                    {
                        break;
                    }
                    cultureInfo = GetParent(cultureInfo);
                }
            }
            
            // collect all resources from internal resource manager
            ResourceManager resMgr2 = internalResourceManager;
            if (resMgr2 != null)
            {
                // attention: internal resource manager can find resources for languages that is subset
                // of culture language that we want to use, for example en-us instead of en
                ResourceSet set = resMgr2.GetResourceSet(CultureInfo.InvariantCulture, true, true);
                if (set != null)
                {
                    // all resources are added in invariant culture strings set
                    foreach (DictionaryEntry res in set)
                    {
                        string key = res.Key as string;
                        if (key != null)
                        {
                            string value = res.Value as string;
                            if (value != null)
                            {
                                CultureInfo ci = CultureInfo.InvariantCulture;
                                int i = key.IndexOf('.');
                                if (i > 0)
                                {
                                    try
                                    {
                                        ci = CultureInfo.GetCultureInfo(key.Substring(0, i));
                                    }
                                    catch
                                    {
                                        ci = null;
                                    }
                                    if (ci == null)
                                    {
                                        ci = CultureInfo.InvariantCulture;
                                    }
                                    else
                                    {
                                        key = key.Substring(i + 1);
                                    }
                                }
                                // attention: here resourceStringsPrefix is found in string,
                                // and strings are added only if it is started with resourceStringsPrefix
                                if (key.StartsWith(resourceStringsPrefix) && !resDict.ContainsKey(key))
                                {
                                    if (ci == CultureInfo.InvariantCulture || ci.Name == culture.Name || IsParentFor(ci, culture))
                                    {
                                        resDict.Add(key, value);
                                    }

                                }
                            }
                        }
                    }
                }
            }

            int prefixLen = resourceStringsPrefix.Length;
            foreach (var item in resDict)
            {
                string name = item.Key.Substring(prefixLen);
                string value = item.Value;
                string[] names = name.Split('.');
                if (names.Length > 0)
                {
                    object c = control;
                    for (int i = 0; i < names.Length - 1 && c != null; i++)
                    {
                        c = GetNestedObject(c, names[i]);
                    }
                    if (c != null)
                    {
                        SetPropertyValue(c, names[names.Length - 1], value);
                    }
                }
            }
        }
        /// <summary>
        /// Localizes all control caption properties starting with resourceStringsPrefix
        /// in resource strings with the current language set.
        /// </summary>
        /// <param name="stringsType">The type of the class containing string resources generated by resgen from the .resx files.</param>
        /// <param name="control">The control to localize.</param>
        /// <param name="resourceStringsPrefix">The prefix of all control strings to localize.</param>
        public static void LocalizeControl(Type stringsType, Control control, string resourceStringsPrefix)
        {
            LocalizeControl(stringsType, control, resourceStringsPrefix, GetCurrentCulture(stringsType));
        }
 
        #endregion
    }
}
