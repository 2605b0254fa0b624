namespace CalneTia.Models
{
    public static class MainModel
    {
        /// <summary>
        /// 서버에 알리는 이 프로그램의 버전입니다.
        /// </summary>
        public static string OrigVersion
        {
            get { return Utility.GetVersion(); }
        }
    }
}
