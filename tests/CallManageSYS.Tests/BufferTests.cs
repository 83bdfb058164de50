/*
 * Checks that CBuffer appends received bytes at the write position, drops packets from the front
 * with the rest shifted down, and refuses data past its size.
 */
using CallManageSYS;
using Xunit;

namespace CallManageSYS.Tests
{
    // 串口收包缓冲区：主窗口按 7/9 字节一包从前面取出数据
    public class BufferTests
    {
        [Fact]
        public void OutBuffer_TakesOnePacketAndMovesTheRestToTheFront()
        {
            CBuffer buffer = new CBuffer(16);
            byte[] szData = { 0xC1, 0x07, 0x00, 0x05, 0x02, 0x0D, 0x0A, 0xC1, 0x08 };

            Assert.Equal(9, buffer.AddBuffer(szData, szData.Length));
            // Taking 7 of the 9 bytes leaves 0xC1, 0x08, which must move to indexes 0 and 1.
            buffer.OutBuffer(7);

            Assert.Equal(2, buffer.m_nSize);
            Assert.Equal(2, buffer.m_nWrite);
            Assert.Equal(0xC1, buffer.m_szBuffer[0]);
            Assert.Equal(0x08, buffer.m_szBuffer[1]);

            // 下一次收到的数据接在剩余数据后面
            buffer.AddBuffer(new byte[] { 0x00, 0x2A }, 2);
            // With m_nWrite back at 2, the new bytes go to indexes 2 and 3.
            Assert.Equal(0x2A, buffer.m_szBuffer[3]);
        }

        [Fact]
        public void AddBuffer_RefusesDataBeyondItsSize()
        {
            CBuffer buffer = new CBuffer(8);
            buffer.AddBuffer(new byte[6], 6);

            // 6 stored plus 3 would be 9, over the size of 8, so the add returns -1 and stores
            // none of it.
            Assert.Equal(-1, buffer.AddBuffer(new byte[3], 3));
            Assert.Equal(6, buffer.m_nSize);
        }
    }
}
