// Stand-in for the host platform: context, host data, messages, resources and utilities.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Kingdee.BOS.Orm.DataEntity;

namespace Kingdee.BOS
{
    /// <summary>
    /// The signed-in user's session.
    /// </summary>
    public class Context
    {
        public long UserId { get; set; }

        public string UserName { get; set; }
    }

    /// <summary>
    /// The host's data, kept in memory and set by the program that loads the plug-ins.
    /// </summary>
    public static class HostData
    {
        /// <summary>
        /// System parameters by form id, then by key.
        /// </summary>
        public static Dictionary<string, Dictionary<string, object>> Parameters { get; } = new Dictionary<string, Dictionary<string, object>>();

        /// <summary>
        /// Phone numbers by user id.
        /// </summary>
        public static Dictionary<string, List<string>> UserPhones { get; } = new Dictionary<string, List<string>>();

        public static bool FPYImageSystemEnabled { get; set; }

        public static List<DynamicObject> SavedRows { get; } = new List<DynamicObject>();
    }
}

namespace Kingdee.BOS.Msg
{
    public class KDException : Exception
    {
        public KDException(string code, string message, Exception inner) : base(message, inner)
        {
        }
    }
}

namespace Kingdee.BOS.Resource
{
    public enum SubSystemType
    {
        BOS,
        WORKFLOW
    }

    public static class ResManager
    {
        public static string LoadKDString(string text, string id, SubSystemType subSystemType)
        {
            return text;
        }
    }
}

namespace Kingdee.BOS.Util
{
    [AttributeUsage(AttributeTargets.Class)]
    public class HotUpdateAttribute : Attribute
    {
    }

    public static class StringUtils
    {
        public static bool EqualsIgnoreCase(string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }
    }

    public static class XmlUtils
    {
        /// <summary>
        /// Loads the text with DTD processing off and no resolver, so no outside entity is read.
        /// </summary>
        public static XmlDocument LoadSecureXmlDocByStr(string xml)
        {
            var doc = new XmlDocument { XmlResolver = null };
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (var reader = XmlReader.Create(new StringReader(xml), settings))
            {
                doc.Load(reader);
            }
            return doc;
        }
    }
}

namespace Kingdee.BOS.ServiceHelper
{
    public static class TimeServiceHelper
    {
        public static DateTime GetSystemDateTime(Context ctx)
        {
            return DateTime.Now;
        }
    }
}
