using Newtonsoft.Json.Linq;

namespace Draveza.ClassLib
{
    /// <summary>
    /// The envelope every API call answers with. Success is 1 when the call was carried out.
    /// </summary>
    public class ResponseModel
    {
        public int Success { get; set; }
        public string Message { get; set; }
        public JToken Data { get; set; }
    }
}
