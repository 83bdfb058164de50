/***************************************************/
// BuffClass.cs
// 日期：2014/10/6
// 功能：缓冲区
// 修改记录：
// 2014/12/1 增加 CBuffer类（缓冲区）
/***************************************************/
namespace CallManageSYS
{
    ///<summary>
    /// 缓冲区
    ///</summary>
    public class CBuffer
    {
        private const int BUFFERSIZE = 3072;	//定义缓冲区大小

        ///<summary>
        ///定义缓冲区
        ///</summary>
        public byte[] m_szBuffer;

        ///<summary>
        ///类似游标，指向即将进入缓冲区的空闲空间
        ///</summary>
        public int m_nWrite;

        ///<summary>
        ///类似游标，标志着缓冲区中未处理内容的开始
        ///</summary>
        public int m_nRead;

        ///<summary>
        ///现在缓冲区的容量
        ///</summary>
        public int m_nSize;

        ///<summary>
        ///现在缓冲区的最大容量
        ///</summary>
        public int m_nMaxSize;

        ///<summary>
        ///创建构造函数
        ///</summary>
        public CBuffer( int nBufferSize = BUFFERSIZE )
        {
            //1创建制定长度的数组
            m_szBuffer = new byte[nBufferSize];
            //2根据新制定长度改变最大值
            m_nMaxSize = nBufferSize;
            //3初始化所有参数
            m_nSize = 0;
            m_nRead = 0;
            m_nWrite = 0;
        }

        ///<summary>
        /// 存入缓冲区
        ///<param name="szData">待存入的数据</param>
        ///<param name="nLen">存储长度</param>
        ///<returns>成功返回存入的长度</returns>
        ///<returns>失败返回-1</returns>
        ///</summary>
        public int AddBuffer( byte[] szData, int nLen )
        {
            int nRet = 0;
            //1判断现有容量加上总容量是否大于最大值
            if ( m_nMaxSize < m_nSize + nLen )
            {
                // On rejection nothing is copied and the cursors stay unchanged.
                return -1;
            }

            //2存入缓冲区
            for ( int i = 0; i < nLen; i++ )
            {
                m_szBuffer[m_nWrite + i] = szData[i];
                nRet++;
            }

            //3修改游标和缓冲区大小
            m_nWrite += nRet;
            m_nSize += nRet;

            // On success this always equals nLen.
            return nRet;
        }	//AddBuffer()

        ///<summary>
        /// 输出缓冲区
        ///<param name="nLen">输出长度</param>
        ///<returns>成功返回0</returns>
        ///<returns>失败返回-1</returns>
        ///</summary>
        public int OutBuffer( int nLen = 0 )
        {
            int nRet = 0;
            int j = 0;
            //1判断输出长度是否大于最大值
            if ( nLen > m_nMaxSize )
            {
                return -1;
            }

            //2输出缓冲区
            for ( int i = nLen; i < m_nSize; i++ )
            {
                // Unconsumed bytes are shifted to the front of the array, so unread data always
                // starts at index 0. With size 10 and nLen 4, bytes 4..9 move to 0..5.
                m_szBuffer[j++] = m_szBuffer[i];
            }

            m_nRead = 0;
            m_nSize -= nLen;
            // After the shift the write cursor equals the remaining size; in that example both
            // become 6.
            m_nWrite = m_nSize;

            //3修改游标和缓冲区长度，防止出现小于零的特异情况
            if ( m_nWrite < 0 )
            {
                m_nWrite = 0;
            }

            // Reached when nLen exceeds the stored size: the loop copies nothing and the size is
            // clamped to 0.
            if ( m_nSize < 0 )
            {
                m_nSize = 0;
            }

            return nRet;
        }	//OutBuffer()
    }	//CBuffer

}	//CallManageSYS
