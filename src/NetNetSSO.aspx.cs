/*
 * Handles a single sign-on handoff. On first load it reads a user id and token from the query
 * string and asks a remote token-check service to validate them. On failure it shows the service's
 * message, or a generic one, in the error form. On success it looks up the user's login group,
 * records a time-suffixed session id in the database, stores product, user and group in session
 * state, and redirects to the menu page. Exceptions that reach Page_Load are logged and reported
 * as a login error.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;
using FT.GenericBL;


/// <summary>
/// Implementing IRequiresSessionState gives the page read/write access to Session, which Page_Load
/// fills before redirecting.
/// </summary>
public class NetNetSSO : FT.BasePageUI, System.Web.SessionState.IRequiresSessionState
{
    //Provide Strongly Typed Class References
    protected new System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)this.Context.Profile;
        }
    }
    protected new ASP.global_asax ApplicationInstance
    {
        get
        {
            return (ASP.global_asax)this.Context.ApplicationInstance;
        }
    }

    protected System.Web.UI.WebControls.Label lblMesssage;
    protected System.Web.UI.HtmlControls.HtmlForm frmApplicationError;

    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            this.Page.Title = "Net.Net " + ConfigManager.MAIN_PAGE_TITLE;

            // Only the first request does the handoff; postbacks just set the title.
            if (!Page.IsPostBack)
            {
                // These empty defaults matter: if either UserId or tkn is missing from the query
                // string, both stay empty and are still sent to the token service.
                string sUserId = string.Empty;
                string sTicket = string.Empty;
                string sGroupId = string.Empty;
                
                string sTempMessage = string.Empty;
                string sSessionID = string.Empty;
                Boolean bRetVal = false;


                //Read QueryString
                GetQueryStringDetails(ref sUserId, ref sTicket);


                //Validate the user
                MGWebservice.CheckUserToken objSSO = new MGWebservice.CheckUserToken();
                MGWebservice.ReturnData objReturndata = new MGWebservice.ReturnData();

                // The service URL comes from configuration and must be set before CheckTokenStatus
                // is called.
                objSSO.Url = AdminConfigManager.WA_SSO_WEBSERVICE_URL;
                objReturndata = objSSO.CheckTokenStatus(sUserId, sTicket);
                sTempMessage = objReturndata.Message;
                bRetVal = objReturndata.Returnvalue;
                if (!bRetVal)
                {
                    // Trim throws if the service returns a null Message; the outer catch then logs
                    // it and shows "Error in Login".
                    if (sTempMessage.Trim() != "")
                    {
                        this.lblMesssage.Text = sTempMessage;
                    }
                    else
                    {
                        this.lblMesssage.Text = "Error in Login";
                    }
                    this.frmApplicationError.Visible = true;
                    return;
                }
                this.frmApplicationError.Visible = false;
               
                // The id is trimmed before it goes into session; WASetSessionID trims it again for
                // the insert.
                sUserId = sUserId.Trim();
                // Only the time of day is appended; for example, session id "abc" at 14:05:09
                // gives "abc140509", so the same session at the same second on different days
                // yields the same value.
                sSessionID = Session.SessionID.Trim() + DateTime.Now.ToString("HHmmss");

                //Stored Session Id and other details into Temp Table
                WASetSessionID(sUserId, ref sGroupId, sSessionID);

                //Set Default Session Values                
                Session["Product"] = "SSO";
                Session["UserId"] = sUserId;
                Session["GroupId"] = sGroupId; 

                // Passing false avoids aborting the thread, which would otherwise raise
                // ThreadAbortException inside this try and land in the catch. Encoding "201" and
                // "" leaves them unchanged.
                Response.Redirect("~/NetNetAllied.aspx?MenuId=" + HttpUtility.HtmlEncode("201") + "&SubMenuId=" + HttpUtility.HtmlEncode(""), false);
            }
        }
        catch (Exception ex)
        {
            // This also catches exceptions rethrown by WASetSessionID, so a failed database step
            // shows the error form instead of redirecting.
            ErrorLog.WriteLog("NetNetSSO.aspx", "Page_Load", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            this.lblMesssage.Text = "Error in Login";
            this.frmApplicationError.Visible = true;
        }
    }


    /// <summary>
    /// Gets the QueryString Values from user request and return the output values
    /// </summary>
    /// <param name="f_strIPOUserId"></param>
    /// <param name="f_strIPOToken"></param>
    private void GetQueryStringDetails(ref string f_strIPOUserId, ref string f_strIPOToken)
    {
        try
        {
            if (Request.QueryString.Count > 0)
            {
                // Both keys must be present; if either is missing, neither ref argument is
                // assigned and the caller keeps its values.
                if (Request.QueryString["UserId"] != null && Request.QueryString["tkn"] != null)
                {
                    f_strIPOUserId = Request.QueryString["UserId"].ToString();
                    f_strIPOToken = Request.QueryString["tkn"].ToString();
                }                
            }
        }
        catch (Exception ex)
        {
            // Errors are logged and swallowed, so Page_Load continues with whatever values were
            // already set.
            ErrorLog.WriteLog("NetNetSSO.aspx", "GetQueryStringDetails", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
        }
    }

    /// <summary>
    /// Stored the Temporary user details
    /// </summary>
    /// <param name="suserid"></param>
    /// <param name="sgroupid"></param>
    /// <param name="sSessionID"></param>    
    private void WASetSessionID(string suserid, ref string sgroupid, string sSessionID)
    {
        try
        {
            string query = "";
            //selecting data from org user login
            DataSet loginData;

            string sTrimmedUserId = suserid.Trim();

            // The Enterprise Library database uses the same connection string as the insert below.
            Microsoft.Practices.EnterpriseLibrary.Data.Database db = Microsoft.Practices.EnterpriseLibrary.Data.DatabaseFactory.CreateDatabase(FT.GenericBL.GenericConfigManager.WEBADMIN_CONN_STRING, true);
            //Fetch Login details from user table
            loginData = db.ExecuteDataSet("stp_WAGetUser", suserid, "");


            // If no user row is found, sgroupid keeps the caller's value, empty from Page_Load,
            // and that empty group id is inserted.
            if (loginData.Tables.Count > 0 && loginData.Tables[0].Rows.Count > 0)
            {
                // Only the first row's group is used.
                sgroupid = loginData.Tables[0].Rows[0]["sLoginGroupId"].ToString();
                sgroupid = sgroupid.Trim();
            }

            using (SqlConnection myConnection = new SqlConnection(GenericConfigManager.WEBADMIN_CONN_STRING))
            {
                myConnection.Open();

                query = "Exec stp_WAInsertDietSession @UserId, @SessionId, @GroupId";

                SqlCommand myCommand = new SqlCommand(query, myConnection);
                myCommand.Parameters.AddWithValue("@UserId", sTrimmedUserId.Trim());
                // Page_Load never passes null here; if it did, the coalesce would send DBNull
                // instead.
                myCommand.Parameters.AddWithValue("@SessionId", (object)sSessionID ?? DBNull.Value);
                myCommand.Parameters.AddWithValue("@GroupId", sgroupid.Trim());
                myCommand.ExecuteNonQuery();
                myCommand.Dispose();

                // The using block disposes the connection anyway, including when ExecuteNonQuery
                // throws.
                if (myConnection.State != ConnectionState.Closed)
                {
                    myConnection.Close();
                    myConnection.Dispose();
                }
            }
        }
        catch (Exception ex)
        {
            ErrorLog.WriteLog("NetNetSSO.aspx", "WASetSessionID", GenericConfigManager.EXCEPTION_STACKTRACE_STATUS, ex);
            // The exception is rethrown so Page_Load's catch stops the login and skips the
            // redirect.
            throw;
        }
    }
}
