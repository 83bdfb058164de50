/*
 * Checks GetResourceFromXML against a two-item file. Requested keys are read back through
 * GetValuesFromDictionary. A key missing from the file throws an Exception naming the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace CallManageSYS.Tests
{
    // 各界面的语言文件都经 GetResourceFromXML 读取
    public class XmlToDictionaryTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test writes, uses and deletes its own
        /// randomly named file.
        /// </summary>
        private readonly string m_strFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");

        public XmlToDictionaryTests()
        {
            File.WriteAllText(m_strFile, "<res><item key=\"btUp\" value=\"上\"/><item key=\"btDown\" value=\"下\"/></res>");
        }

        public void Dispose()
        {
            File.Delete(m_strFile);
        }

        [Fact]
        public void GetResourceFromXML_LoadsTheRequestedKeys()
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();

            // Keys are given as one string split on the ';' passed as the last argument.
            XmlToDictionary.XmlToDictionary.GetResourceFromXML(m_strFile, "btUp;btDown", ref dictionary, ';');

            Assert.Equal("上", XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btUp", dictionary));
            Assert.Equal("下", XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btDown", dictionary));
        }

        [Fact]
        public void GetResourceFromXML_FailsNamingTheFileWhenAKeyIsMissing()
        {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();

            // Assert.Throws<Exception> passes only for exactly Exception, not a subclass.
            Exception ex = Assert.Throws<Exception>(() =>
                XmlToDictionary.XmlToDictionary.GetResourceFromXML(m_strFile, "btUp;btBack", ref dictionary, ';'));

            Assert.Contains(m_strFile, ex.Message);
            // The missing key gets no entry, so the lookup yields null for it.
            Assert.Null(XmlToDictionary.XmlToDictionary.GetValuesFromDictionary("btBack", dictionary));
        }
    }
}
