<%@ WebService Language="C#" Class="CheckUserToken" %>
// Stand-in for the SSO sign-in service: it holds a token for each user in its web.config.
using System.Configuration;
using System.Web.Services;

[WebService(Namespace = "http://tempuri.org/")]
public class CheckUserToken : WebService
{
    /// <summary>
    /// Good only when sToken is the token held for sUserId; "Invalid token" for a known user, no message for an unknown one.
    /// </summary>
    [WebMethod]
    public ReturnData CheckTokenStatus(string sUserId, string sToken)
    {
        ReturnData objReturnData = new ReturnData();
        string sHeldToken = ConfigurationManager.AppSettings["token:" + sUserId];
        objReturnData.Returnvalue = sHeldToken != null && sHeldToken == sToken;
        objReturnData.Message = sHeldToken == null || objReturnData.Returnvalue ? "" : "Invalid token";
        return objReturnData;
    }
}

public class ReturnData
{
    public bool Returnvalue;
    public string Message;
}
