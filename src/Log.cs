/*
 * Builds a diagnostic report string and posts it as a URL-encoded form to a fixed error-log
 * address, tagging each report with the client ID, version and MAC address. Log.Error feeds into
 * this path through SendInfo. Each send opens its own HttpClient and swallows every failure, so
 * reporting never throws back to the caller.
 */
using CalneTia.Settings;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace CalneTia.Logging
{
  internal class NetworkLog
  {
    /// <summary>
    /// Being async void, the caller resumes at the first await and cannot observe completion; the
    /// empty catch also absorbs failures while building the text, such as a null e.
    /// </summary>
    public static async void SendError(Exception e)
    {
      try
      {
        using HttpClient httpClient = new HttpClient();
        List<KeyValuePair<string, string>> keyValuePairList = new List<KeyValuePair<string, string>>();
        keyValuePairList.Add(new KeyValuePair<string, string>("info", "CalneTia V5 Error"));
        // Fields are joined with " | ", giving "ClientID = 7 | Version = … | MacAddress = … |
        // Exception = …".
        keyValuePairList.Add(new KeyValuePair<string, string>("text", "ClientID = " + ClientSettings.Default.ClientID + " | Version = " + Utility.GetVersion() + " | MacAddress = " + Utility.GetMacAddress() + " | Exception = " + e.ToString()));
        FormUrlEncodedContent content = new FormUrlEncodedContent(keyValuePairList);
        // The response body is read and discarded; awaiting it keeps the client undisposed until
        // the exchange finishes.
        await (await httpClient.PostAsync(CalneTia.Properties.Resources.ERROR_LOG_URL, content)).Content.ReadAsStringAsync();
      }
      catch
      {
      }
    }

    /// <summary>
    /// Same report as the single-argument overload, with " | data = " plus the extra data appended
    /// after the exception text.
    /// </summary>
    public static async void SendError(Exception e, string data)
    {
      try
      {
        using HttpClient httpClient = new HttpClient();
        List<KeyValuePair<string, string>> keyValuePairList = new List<KeyValuePair<string, string>>();
        keyValuePairList.Add(new KeyValuePair<string, string>("info", "CalneTia V5 Error"));
        keyValuePairList.Add(new KeyValuePair<string, string>("text", "ClientID = " + ClientSettings.Default.ClientID + " | Version = " + Utility.GetVersion() + " | MacAddress = " + Utility.GetMacAddress() + " | Exception = " + e.ToString() + " | data = " + data));
        FormUrlEncodedContent content = new FormUrlEncodedContent(keyValuePairList);
        await (await httpClient.PostAsync(CalneTia.Properties.Resources.ERROR_LOG_URL, content)).Content.ReadAsStringAsync();
      }
      catch
      {
      }
    }

    public static async void SendInfo(string info)
    {
      try
      {
        using HttpClient httpClient = new HttpClient();
        List<KeyValuePair<string, string>> keyValuePairList = new List<KeyValuePair<string, string>>();
        // This sends the same "info" value as the error overloads, so only the "Info = " segment
        // in the text marks it apart.
        keyValuePairList.Add(new KeyValuePair<string, string>("info", "CalneTia V5 Error"));
        keyValuePairList.Add(new KeyValuePair<string, string>("text", "ClientID = " + ClientSettings.Default.ClientID + " | Version = " + Utility.GetVersion() + " | MacAddress = " + Utility.GetMacAddress() + " | Info = " + info));
        FormUrlEncodedContent content = new FormUrlEncodedContent(keyValuePairList);
        await (await httpClient.PostAsync(CalneTia.Properties.Resources.ERROR_LOG_URL, content)).Content.ReadAsStringAsync();
      }
      catch
      {
      }
    }
  }

  /// <summary>
  /// Hands a tagged message to NetworkLog.
  /// </summary>
  internal static class Log
  {
    public static void Error(string message, string tag)
    {
      // With tag "Sync" and message "disk full", this sends "Sync | disk full" through SendInfo
      // rather than SendError.
      NetworkLog.SendInfo(tag + " | " + message);
    }
  }
}
