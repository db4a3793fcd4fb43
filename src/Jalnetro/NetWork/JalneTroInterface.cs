namespace Jalnetro.NetWork
{
    using System;

    /// <summary>
    /// The game server's base URL setting and the addresses built from it. The setting comes from
    /// the environment variable JALNETRO_SERVER_URL, else 127.0.0.1 on the server's default port;
    /// the addresses follow it when it is changed. Also the keys of the request results.
    /// </summary>
    public static class JalneTroInterface
    {
        public static string SERVER_URL = Environment.GetEnvironmentVariable("JALNETRO_SERVER_URL") ?? "http://127.0.0.1:8765/";

        public static string GET_VERSION_CHECK { get { return BaseUrl + "api/version_check"; } }
        public static string GET_BODY_TYPE_LIST_INFO { get { return BaseUrl + "api/body_type_list"; } }
        public static string GET_BODY_LIST_INFO { get { return BaseUrl + "api/body_list"; } }
        public static string ASSET_MANIFEST { get { return BaseUrl + "assets/manifest.json"; } }
        public static string ASSET_FILES { get { return BaseUrl + "assets/"; } }

        /// <summary>
        /// Key of the answer (a LitJson JsonData) in a successful request's result.
        /// </summary>
        public const string REQUESTRS = "requestrs";
        /// <summary>
        /// Key of the error message in a failed request's result.
        /// </summary>
        public const string ERRORMESSAGE = "errormessage";
        /// <summary>
        /// PlayerPrefs key of the version check's answer; "1" means the resources changed.
        /// </summary>
        public const string ISCHANGE = "ischange";

        private static string BaseUrl
        {
            get { return SERVER_URL.EndsWith("/") ? SERVER_URL : SERVER_URL + "/"; }
        }
    }
}
