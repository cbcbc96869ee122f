using System.Web.Services.Protocols;

namespace MGWebservice
{
    /// <summary>
    /// Client of the SSO web service, as a web reference to it gives it.
    /// </summary>
    [System.Web.Services.WebServiceBinding(Namespace = "http://tempuri.org/")]
    public class CheckUserToken : SoapHttpClientProtocol
    {
        /// <summary>
        /// Asks the service whether sToken is the user's sign-on token.
        /// </summary>
        [SoapDocumentMethod]
        public ReturnData CheckTokenStatus(string sUserId, string sToken)
        {
            return (ReturnData)this.Invoke("CheckTokenStatus", new object[] { sUserId, sToken })[0];
        }
    }

    /// <summary>
    /// The service's answer: whether the token is good, and its message.
    /// </summary>
    public class ReturnData
    {
        public bool Returnvalue;
        public string Message;
    }
}
