<%@ WebHandler Language="C#" Class="Example" %>

using System.Security;
using System.Web;
using VS_WebFramework;

// What a web service built on the library does: checks the app and the user, then sends the user a notice.
public class Example : IHttpHandler
{
    public void ProcessRequest(HttpContext context)
    {
        WELRETROWebServices webServices = new WELRETROWebServices();
        string appId, staffcomAuthentication;
        string result = webServices.ValidateSupportedApp(context.Request.QueryString["app"], out appId, out staffcomAuthentication);
        if (result != "")
        {
            context.Response.Write(result + "\n");
            return;
        }
        context.Response.Write("App " + appId + " is supported\n");

        string userName = context.Request.QueryString["user"];
        if (!new LFIDBConnection().AuthenticateUser(userName, context.Request.QueryString["password"], new WELRETROSharedVariables().GetStaffComDSN()))
        {
            context.Response.Write("Invalid user or password\n");
            return;
        }
        context.Response.Write("User " + userName + " is valid\n");

        string email = context.Request.QueryString["email"];
        string xml = "<Email><SenderName>WELRETRO Web Services</SenderName><SenderEmail>webservices@example.com</SenderEmail>" +
            "<RecipientName>" + SecurityElement.Escape(userName) + "</RecipientName><RecipientEmail>" + SecurityElement.Escape(email) + "</RecipientEmail>" +
            "<Subject>WELRETRO sign-in notice</Subject><Message>You signed in to WELRETRO hosted Webservices.</Message></Email>";
        result = webServices.SendEmail(xml);
        context.Response.Write(result == "" ? "Notice sent to " + email + "\n" : result + "\n");
    }

    public bool IsReusable
    {
        get { return false; }
    }
}
