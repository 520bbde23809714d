/*
 * Health-check page that writes "ok" or a "FAIL - ..." reason. The session's proxy and the site
 * provider must each answer exactly "<check></check>". After that, free memory and CPU load are
 * sampled, and resource failures in a row are counted in session state. The check only fails on
 * resources once that count reaches the threshold, and any exception is reported as a failure
 * along with its message.
 */
using System;
using System.Web.UI;
using System.Threading;
using System.Diagnostics;

public partial class check : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        // With 3, one or two bad samples still answer "ok"; a third one in a row answers FAIL.
        int maxFailures = 3; // of failures in a row before fails check

        MwasHttpProxy mwa = MwasManager.GetSessionMwasInstance(Session);
        Settings sParam = (Settings)Application.Get("SETTINGS");
        if (mwa == null || sParam == null)
        {
            Response.Write("FAIL - no MWA or settings");
            return;
        }

        try
        {
            string repair = "";

            // Only the exact value "true" turns on repair, and the same flag is sent to both
            // checks.
            if (Request.QueryString["repair"] == "true")
                repair = "repair";

            object binaryParam = null;
            string s = mwa.CallService("check", "", repair, "", ref binaryParam);
            // The comparison is exact, so any other reply, including one that differs only in
            // whitespace, ends in the MWAS failure branch.
            if (s.Equals("<check></check>"))
            {
                string t = CommonUtilities.CallNorvedexSiteProvider("service", "cmd=check&prm=" + repair, "");

                if (t.Equals("<check></check>"))
                {
                    PerformanceCounter ramCounter = new PerformanceCounter("Memory", "Available MBytes");
                    // 50 MB or less of available memory counts as a failure without sampling the
                    // CPU.
                    bool moreThan50 =  ramCounter.NextValue() > 50;

                    if (moreThan50 == true)
                    {
                        PerformanceCounter cpuCounter = new PerformanceCounter();
                        cpuCounter.CategoryName = "Processor";
                        cpuCounter.CounterName = "% Processor Time";
                        cpuCounter.InstanceName = "_Total";
                        // The first reading of a rate counter only primes it. The one-second sleep
                        // lets the second reading measure load over that interval.
                        cpuCounter.NextValue();

                        System.Threading.Thread.Sleep(1000);
                        bool moreThan90 = cpuCounter.NextValue() > 90;
                        if (moreThan90 == true)
                        {
                            // High CPU adds one to the failure count, and a healthy reading resets
                            // it to 0.
                            Session["checkRessourcesFailures"] = (int)(Session["checkRessourcesFailures"] ?? 0) + 1;
                        }
                        else
                        {
                            Session["checkRessourcesFailures"] = 0;
                        }
                    }
                    else 
                    {
                        Session["checkRessourcesFailures"] = (int)(Session["checkRessourcesFailures"] ?? 0) + 1;
                    }
                    // For example, three bad samples in a row give 3 >= 3, so the check fails; one
                    // healthy CPU sample clears the count.
                    if ((int)Session["checkRessourcesFailures"] >= maxFailures)
                        Response.Write("FAIL - Not enough ressources " + (int)Session["checkRessourcesFailures"] + " times in a row.");
                    else
                        Response.Write("ok");
                }
                else
                {
                    Response.Write("FAIL - SSP/SPRO check fail - " + t);
                }
            }
            else
            {
                Response.Write("FAIL - MWAS/SPRO check fail - " + s);
            }
            return;
        }
        catch (Exception generationException)
        {
            // Any exception from the calls or counters is reported as a failure instead of an
            // error page.
            Response.Write("FAIL - no generation or unexpected problem - ");
            Response.Write(generationException.Message);
            return;
        }
    }
}
