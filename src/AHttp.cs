/*
 * Turns a finished WWW response into a parsed JSON result and hands it to the OnComplete callback,
 * or reports failure through Net.OnError and OnError. A gzip-encoded body is inflated into UTF-8
 * text first. Responses under 20000 characters are logged in full; longer ones only by URL.
 */
using System;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.GZip;
using UnityEngine;
using utils;

public class AHttp<T> : IHttp where T : class
{
    public T Result;
    public Action<T> OnComplete;
    public Action OnError;

    public void LoadComplete(WWW data)
    {
        if (!string.IsNullOrEmpty(data.error))
        {
            Net.OnError(data.error + " " + data.url);

            if (OnError != null)
                OnError();

            return;
        }


        var head = data.responseHeaders;

        var gzip = head.ContainsKey("CONTENT-ENCODING") && head["CONTENT-ENCODING"].ToLower() == "gzip";
        string dataText = gzip ? string.Empty : data.text;

        if (gzip)
        {
            // The buffer is sized from the CONTENT-UNZIPPED header plus 10, else 100 KB. For
            // example, a header of "5000" gives a 5010-byte buffer, so a 5000-byte body comes back
            // from the first Read and ends the loop.
            var len = 1024*100;
            if (head.ContainsKey("CONTENT-UNZIPPED"))
                len = Helper.Parse(head["CONTENT-UNZIPPED"]) + 10;

            var zip = new GZipInputStream(new MemoryStream(data.bytes));
            var buf = new byte[len];
            var all = new MemoryStream();
            int read;

            // Whole buffers are copied while Read fills the buffer completely; the first shorter
            // read ends the loop, and its bytes are written just after it.
            while ((read = zip.Read(buf, 0, len)) == len)
                all.Write(buf, 0, read);

            all.Write(buf, 0, read);
            dataText = Encoding.UTF8.GetString(all.ToArray());
        }

        if (dataText.Length < 20000)
        {
            Helper.Log("Request: " + data.url);
            Helper.Log("Response: " + dataText);
        }
        else
        {
            Helper.Log("Request: " + data.url);
            Helper.Log("Big Response");
        }

        var jdata = JSON.Parse(dataText);

        if (jdata == null)
        {
            Helper.LogWarning("Bad Answer: " + dataText);
            Net.OnError("answer parsing error");

            if (OnError != null)
                OnError();

            return;
        }

        // The `as` cast yields null when the parsed node is not a T.
        OnComplete(jdata as T);
    }
}
