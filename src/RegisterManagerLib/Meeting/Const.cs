namespace RegisterManagerLib.Meeting
{
    /// <summary>
    /// 常量
    /// </summary>
 

    public   class Const
    {
        /// <summary>
        /// Holds only static defaults, so values are read through the class name and an instance
        /// carries no state.
        /// </summary>
        public Const()
        {

        }
        /// <summary>
        /// WebService默认URL
        /// </summary>
        public static string DEF_WEBSERVICE_URL = "https://dev.fapiao.com:18943/fpt-dsqz/services/DZFPService";

        /// <summary>
        /// post请求默认URL
        /// </summary>
        public static string DEF_HTTPPOST_URL = "https://dev.fapiao.com:19443/fpt-dsqz-spbm/invoice";


        /// <summary>
        /// 证书路径
        /// </summary>
        public static string DEF_CERTPATH =null;


        /// <summary>
        /// 证书访问密码
        /// </summary>
        public static string DEF_PASSWORD=null;
    }
}
