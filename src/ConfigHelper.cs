/*
 * Reads string settings, either from the appSettings section of the config file beside the
 * executing assembly or by scanning any XML file for an add element. The assembly config is opened
 * once, when the type is first used.
 */
using System;
using System.Configuration;
using System.Reflection;

namespace SOLNEDEX
{
    public class ConfigHelper
    {
        // 应用程序配置文件路径
        private static string configPath = Assembly.GetExecutingAssembly().Location + ".config";

        // 获取Configuration对象
        private static Configuration MyConfiguration = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = configPath }, ConfigurationUserLevel.None);

        /// <summary>
        /// 获得应用程序Configuration appSettings配置节点指定key的value值
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>value:成功；string.Empty:失败</returns>
        public static string GetAppSettingValue(string key)
        {
            string destGetValue = string.Empty;
            try
            {
                // 获得应用程序的Configuration对象中所有设置的集合
                destGetValue = MyConfiguration.AppSettings.Settings[key].Value;
            }
            catch (Exception)
            {
            }

            return destGetValue;
        }

        /// <summary>
        /// 根据配置文件的路径和键名返回值
        /// </summary>
        /// <param name="configpath">配置文件的路径</param>
        /// <param name="strKeyName">键名</param>
        /// <returns>值</returns>
        public static string GetConfigValue(string configpath, string strKeyName)
        {
            using (System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(configpath))
            {
                while (reader.Read())
                {
                    if (reader.NodeType == System.Xml.XmlNodeType.Element)
                    {
                        if (reader.Name == "add")
                        {
                            // The first matching add element anywhere in the file wins, whatever
                            // section it sits in; if that element has no value attribute, the
                            // result is null.
                            if (reader.GetAttribute("key") == strKeyName)
                            {
                                return reader.GetAttribute("value");
                            }
                        }
                    }
                }
            }
            return "";
        }
    }
}
