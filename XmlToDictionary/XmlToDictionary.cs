/*
 * Loads an XML file whose root is "res" with "item" children carrying "key" and "value"
 * attributes, and copies the values for a delimited list of keys into a caller-supplied
 * dictionary. A separate lookup reads a stored value back, or null. Keys match item keys ignoring
 * case under the current culture, but the dictionary keeps the spelling the caller passed. Any
 * failure while loading is rethrown as one exception naming the file and keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System.Xml.XPath;
using System.Xml.Linq;
namespace XmlToDictionary
{
    public class XmlToDictionary
    {
        public XmlToDictionary()
        {

        }

        public static object GetValuesFromDictionary(string strKey, Dictionary<string,object> dictionary)
        {
            object objValue=null;
            // TryGetValue leaves objValue null when the key is absent, so a missing key returns
            // null rather than throwing.
            dictionary.TryGetValue(strKey, out objValue);
            return objValue;
        }

        public static void GetResourceFromXML(string strXMLFileName, string strKeys, ref Dictionary<string, object> dictionary,char szSplitChar=';')
        {
            object objValue=null;
            //LinqToXml
            //strKeys，用; 字符串分隔的多个键值
            if (string.IsNullOrEmpty(strXMLFileName))
            {
                // A null or empty file name leaves the dictionary untouched and raises no error.
                return;
            }

            try
            {
                //先实例化文档结构XDocument
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.DtdProcessing = DtdProcessing.Parse;
                // With no resolver, the DTD is still parsed but no external resource it references
                // is fetched.
                settings.XmlResolver = null;
                XDocument doc;
                using (XmlReader reader = XmlReader.Create(strXMLFileName, settings))
                {
                    doc = XDocument.Load(reader);
                }
                //查找元素 Element

                
           
                    //从父节点中遍历出子节点XElement
                    XElement element1 =null;
                    string[] keys = strKeys.Split(szSplitChar);
                    for (int i = 0,j=keys.Length;i< j;i++)
                    {
                        string keyName = keys[i];
                        element1 = (from r in doc.Element("res").Elements("item")
                                    where string.Equals(r.Attribute("key").Value, keyName, StringComparison.CurrentCultureIgnoreCase)
                                    select r).Single();
                        if (element1!=null)
                        {
                            objValue = element1.Attribute("value").Value;
                            // Add throws on a key already present, for example "a;a" or a key left
                            // from an earlier call.
                            dictionary.Add(keyName, objValue);
                        }

                    }
              
            }
            catch (Exception ex)
            {
                string strEx = string.Format("can't read res from:{0},check the keys:{1} ", strXMLFileName,strKeys);
                // The original error is kept as the inner exception, and entries added before the
                // failure stay in the dictionary.
                throw new Exception(strEx, ex);
            }

        }
    }
}
