/*
 * Sends form posts to the service endpoint and hands the response text to a delegate supplied by
 * the caller. InvokeWebService starts a coroutine on MainCameraLogic, so the request runs across
 * frames and the delegate is called later on the main loop, after InvokeWebService has returned.
 * While a request is pending it is listed in Game.Instance.inProgressWWWs, and two static counters
 * track requests started and failures.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// Singleton that posts form data to the service endpoint at Game.WebServerAddress and reports any failure to the
/// player in a popup.
/// </summary>
public class ZenmevelWebServices
{
    #region private methods
    private static string ACTUAL_WEBSERVICE_TARGET { get { return Game.WebServerAddress + "MainTarget.aspx"; } }
    private ZenmevelWebServices() { }
    #endregion

    #region static stuff
    public static ZenmevelWebServices Instance = new ZenmevelWebServices();
    #endregion

    #region instance methods

    #region InvokeWebService
    /// <summary>
    /// Invokes a web service via URL, with the given attributes.
    /// The service name and game version are always posted; each pair in FormData is added as a further form field.
    /// </summary>
    public void InvokeWebService(string ServiceName, List<Pair<string, string>> FormData, ZenmevelHandleWebServiceResultDelegate ResultHandlingDelegate)
    {
        // Once Game.HasHadPThreadError is set, requests are dropped silently and the delegate is
        // never called.
        if (Game.HasHadPThreadError)
            return;
        MainCameraLogic.Instance.StartCoroutine(this.InvokeWebServiceResultInner(ServiceName, FormData, ResultHandlingDelegate));
    }

    private IEnumerator InvokeWebServiceResultInner(string ServiceName, List<Pair<string, string>> FormData, ZenmevelHandleWebServiceResultDelegate ResultHandlingDelegate)
    {
        WWWForm form = new WWWForm();
        form.AddField("ServiceName", ServiceName);
        // The version field is always the fixed value 1000.
        form.AddField("GameVersion", 1000.ToString());
        // A null FormData sends only the two fields above.
        if (FormData != null)
            foreach (Pair<string, string> itemI in FormData)
                form.AddField(itemI.LeftItem, itemI.RightItem);

        // The using block disposes the request after the delegate and any error popup have run.
        using (WWW wwwLoader = new WWW(ACTUAL_WEBSERVICE_TARGET, form))
        {
            LoadedWebServiceWWWs += 1;
            Game.Instance.inProgressWWWs.Add(wwwLoader);

            // Suspends the coroutine until the request finishes, whether it succeeded or not.
            yield return wwwLoader;

            bool SuccessTest = true;
            string ErrorTest = null;
            try
            {
                // With no delegate the response is not inspected, so a failed request is neither
                // counted nor reported.
                if (ResultHandlingDelegate != null)
                {
                    if (wwwLoader.error != null && wwwLoader.error != "")
                    {
                        SuccessTest = false;
                        ErrorTest = wwwLoader.error;
                        ZenmevelWebServices.LoadedWebServiceWWWErrors += 1;
                    }
                    else
                    {
                        // An exception thrown by the delegate lands in the catch below, where it
                        // is counted, written to WebServiceErrors.txt and shown in the same popup
                        // as a network error.
                        ResultHandlingDelegate(wwwLoader.text);
                    }
                }
            }
            catch ( Exception e )
            {
                ZenmevelWebServices.LoadedWebServiceWWWErrors += 1;
                SuccessTest = false;
                ErrorTest = e.ToString();
                Configuration.WriteToErrorFile("WebServiceErrors.txt", "Web Service Error", ErrorTest );
            }

            if ( ! SuccessTest )
                    Game.Instance.ShowInternalPopup(Language.Current.GetValue("GenericInternetWebServiceErrorHeader"), Language.Current.GetValue("GenericInternetWebServiceErrorText") + "\n\n" + ErrorTest );
            // Unregisters the finished request before the using block disposes it.
            Game.Instance.inProgressWWWs.Remove(wwwLoader);
        }
    }
    #endregion

    /// <summary>
    /// Running totals since startup; nothing in this class resets them.
    /// </summary>
    public static int LoadedWebServiceWWWs = 0;
    public static int LoadedWebServiceWWWErrors = 0;

    #endregion
}
