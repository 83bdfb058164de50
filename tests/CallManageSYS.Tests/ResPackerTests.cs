/*
 * Round-trips three files through ResPacker. Pack writes streams keyed by relative name into one
 * temporary file, and GetAllResources reads them back as streams under the same keys. Names and
 * every byte are compared, and the file is removed afterwards.
 */
using System.Collections.Generic;
using System.IO;
using SYS_Library;
using Xunit;

namespace CallManageSYS.Tests
{
    // 备份打包（主窗口）与还原（Restore.exe）共用 ResPacker
    public class ResPackerTests
    {
        [Fact]
        public void Pack_ThenGetAllResources_GivesBackEveryFileByteForByte()
        {
            // Covers bytes beyond ASCII (255, 254), a key with a folder part holding UTF-8 text,
            // and a zero-length file.
            Dictionary<string, byte[]> files = new Dictionary<string, byte[]>
            {
                { "CallManageSYS.mdb", new byte[] { 0, 1, 2, 255, 254 } },
                { "language\\callmode.zh.cn.xml", System.Text.Encoding.UTF8.GetBytes("<res><item key=\"btUp\" value=\"上\"/></res>") },
                { "empty.txt", new byte[0] },
            };
            Dictionary<string, object> dicToPack = new Dictionary<string, object>();
            foreach (var file in files)
            {
                dicToPack.Add(file.Key, new MemoryStream(file.Value));
            }
            // A random name in the temp folder keeps parallel or repeated runs from sharing a pack
            // file.
            string strPack = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".bpck");

            try
            {
                ResPacker.Pack(dicToPack, strPack, true);
                Dictionary<string, object> dicRcv = ResPacker.GetAllResources(strPack);

                // xUnit compares the key sequences in order, so names must come back in the order
                // they were packed.
                Assert.Equal(files.Keys, dicRcv.Keys);
                foreach (var file in files)
                {
                    Stream st = dicRcv[file.Key] as Stream;
                    Assert.NotNull(st);
                    MemoryStream ms = new MemoryStream();
                    st.CopyTo(ms);
                    Assert.Equal(file.Value, ms.ToArray());
                }
            }
            finally
            {
                // Runs even when an assertion fails, so no pack file is left behind.
                File.Delete(strPack);
            }
        }
    }
}
