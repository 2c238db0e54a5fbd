/*
 * Plain carrier for two strings, a file name and IcCard, with no behavior.
 */
namespace BrideRo.SecureAPI.DxpCert
{
    /// <summary>
    /// 额外信息
    /// </summary>
    public class AddInfo
    {
        public string FileName { get; set; }

        public string IcCard { get; set; }
    }
}
