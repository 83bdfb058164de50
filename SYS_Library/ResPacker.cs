/*
 * Writes a string-keyed object dictionary to a .NET binary resources file and reads it back. Pack
 * adds a "_" prefix to each key; GetAllResources strips the first character, and SearchResource
 * adds the prefix to the name it looks for, so keys come back unchanged. A file written without
 * that prefix would lose the first character of every key on read. Both readers open and scan the
 * whole file on every call.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Resources;

namespace SYS_Library
{
    public static class ResPacker
    {
        /// <summary>
        /// 把objList列表中保存的资源数据，保存到指定的资源包文件中
        /// </summary>
        /// <param name="objCollection"></param>
        /// <param name="targetFilePath"></param>
        /// <param name="overwrite"></param>
        public static void Pack(IDictionary<string, object> objCollection, string targetFilePath = "MyRes.bpck", bool overwrite = true)
        {
            // When overwrite is false the file is not deleted, and FileMode.CreateNew throws
            // IOException if it already exists.
            if (overwrite)
            {//如果fileName指定的文件已经存在,则删除之
                File.Delete(targetFilePath);
            }
            using (ResourceWriter resourceWriter = new ResourceWriter(new FileStream(targetFilePath, overwrite ? FileMode.Create : FileMode.CreateNew)))
            {//新建资源文件
                foreach (var keyValuePairs in objCollection)
                {
                    // Key "name" is stored as "_name".
                    resourceWriter.AddResource("_" + keyValuePairs.Key, keyValuePairs.Value);
                }
                resourceWriter.Generate();  // 使该资源文件有效
                resourceWriter.Close();
            }
        }

        /// <summary>
        /// 读取指定资源文件中所有键值对
        /// </summary>
        /// <param name="targetFilePath"></param>
        /// <returns></returns>
        public static Dictionary<string, object> GetAllResources(string targetFilePath = "MyRes.bpck")
        {
            var allResources = new Dictionary<string, object>();
            using (ResourceReader resourceReader = new ResourceReader(targetFilePath))
            {
                foreach (DictionaryEntry item in resourceReader)
                {
                    // "_name" becomes "name"; if two stored keys are equal once the first
                    // character is removed, Add throws ArgumentException.
                    allResources.Add(((string)item.Key).Substring(1), item.Value);    // 加1是Pack函数里添加的“_”
                }
            }


            return allResources;
        }

        /// <summary>
        /// 获得指定Key的值
        /// </summary>
        /// <param name="resName"></param>
        /// <param name="targetFilePath"></param>
        /// <returns></returns>
        public static object SearchResource(string resName, string targetFilePath = "MyRes.bpck")
        {
            object objFound = null;
            using (ResourceReader resourceReader = new ResourceReader(targetFilePath))
            {
                foreach (DictionaryEntry item in resourceReader)
                {
                    // A linear scan that stops at the first match; null is returned both when the
                    // name is absent and when the stored value is itself null.
                    if ((string)item.Key == "_" + resName)
                    {
                        objFound = item.Value;
                        break;
                    }
                }
            }
            return objFound;
        }
    }
}
