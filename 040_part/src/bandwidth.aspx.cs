/*
 * Writes the numbers 0 to iter-1 as plain text, separated by spaces, with a newline after 0 and
 * after each multiple of 20.
 */
using System;
using System.Web.UI;

public partial class admin_bandwidth : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Response.ContentType = "text/plain";
        // A missing or non-numeric iter throws; zero or a negative value writes nothing.
        int iter = int.Parse(Request.QueryString["iter"]);
        for (int i = 0; i < iter; i++)
        {
            Response.Write(i + " ");
            if (i % 20 == 0)
            {
                Response.Write("\n");
            }
        }
    }
}
