using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using iPrint.Logging;
using iPrint.Print;
using iPrint.Print.Ipp;

namespace iPrint.Net
{
    /// <summary>
    /// Talks to a print server's REST interface at http://{server}/api/ (JSON), and to its printers
    /// over IPP. Every call returns its outcome as an iReturnStatus and does not throw, except that
    /// PrintToPrinter throws when the document cannot be opened.
    /// </summary>
    public class iPrintCommunicator
    {
        /// <summary>
        /// IPP media keywords, in the order of PrintMediaType.
        /// </summary>
        private static readonly string[] mediaKeywords =
        {
            "iso_a3_297x420mm", "iso_a4_210x297mm", "iso_a5_148x210mm", "iso_b4_250x353mm",
            "iso_b5_176x250mm", "na_legal_8.5x14in", "na_letter_8.5x11in", "na_ledger_11x17in"
        };

        /// <summary>
        /// The IPP status server-error-busy: the printer takes the job later.
        /// </summary>
        private const int ServerErrorBusy = 0x0507;

        /// <summary>
        /// One client serves all instances, so connections are reused. Each request, including a
        /// whole upload, must finish within 30 seconds; a timeout throws, and StatusOf reports it
        /// as WEBSERVICEEXCEPTION.
        /// </summary>
        private static readonly HttpClient httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        private readonly iPrintContext context;

        public iPrintCommunicator(iPrintContext context)
        {
            this.context = context;
        }

        public async Task<iReturnStatus> RESTServerLogin(string server, string user, string password)
        {
            // Sends the given credentials, not the saved ones, and reads no body. It does not
            // store them in the context.
            return await RESTGet(server, "login", user, password, null);
        }

        public async Task<iReturnStatus> RESTCheckServerMobileEnabled(string server)
        {
            // Success only means that /api/mobile answered with a success code; the body is
            // ignored.
            return await RESTGet(server, "mobile", null);
        }

        public async Task<iReturnStatus> RESTGetPrinterListFromServer(string server, List<IPPPrinter> list)
        {
            return await RESTGet(server, "printers", json =>
            {
                // Expects a JSON array of objects with uri, name, description and location.
                // Printers are appended without clearing the list. A missing property throws
                // inside the callback, and RESTGet returns WEBSERVICEEXCEPTION with the earlier
                // printers already added.
                foreach (JsonElement item in json.EnumerateArray())
                {
                    list.Add(new IPPPrinter(item.GetProperty("uri").GetString())
                    {
                        PrinterName = item.GetProperty("name").GetString(),
                        Description = item.GetProperty("description").GetString(),
                        Location = item.GetProperty("location").GetString()
                    });
                }
            });
        }

        public async Task<iReturnStatus> RESTGetPrintingOptions(string server, ServerPrintingOptions options)
        {
            return await RESTGet(server, "options", json =>
            {
                options.Copies = json.GetProperty("copies").GetInt32();
                // Matches ignoring case, so "a4" gives A4. An unknown name throws, leaving Copies
                // already set and the call reporting WEBSERVICEEXCEPTION.
                options.MediaType = (PrintMediaType)Enum.Parse(typeof(PrintMediaType), json.GetProperty("mediaType").GetString(), true);
                options.LandscapeMode = json.GetProperty("landscape").GetBoolean();
                options.Duplex = json.GetProperty("duplex").GetBoolean();
                options.Color = json.GetProperty("color").GetBoolean();
            });
        }

        public async Task<iReturnStatus> IPPGetPrinterStatusAsync(IPPPrinter printer)
        {
            IppMessage request = new IppMessage(IppMessage.OperationGetPrinterAttributes, printer.PrinterUri);
            // Asks for only the four attributes that the callback reads.
            request.Add(IppMessage.TagKeyword, "requested-attributes", "printer-state", "printer-state-reasons", "printer-is-accepting-jobs", "printer-name");
            // The callback runs only on an IPP success answer, so a failed call leaves the
            // printer's last known state untouched.
            return await IPPSend(printer, new ByteArrayContent(request.ToArray()), answer =>
            {
                // Get checks the value's type, so a missing or differently typed attribute yields
                // the fallback: 0, false or null.
                printer.State = answer.Get("printer-state", 0);
                // This is a 1setOf, so every value is kept, converted to a string.
                printer.StateReasons = answer.Attributes.ContainsKey("printer-state-reasons")
                    ? answer.Attributes["printer-state-reasons"].ConvertAll(value => value.ToString()).ToArray()
                    : new string[0];
                printer.IsAcceptingJobs = answer.Get("printer-is-accepting-jobs", false);
                printer.NameFromPrinter = answer.Get("printer-name", (string)null);
            });
        }

        /// <summary>
        /// Sends the document with Print-Job, reporting the share sent to context.progressCallBack.
        /// A printer busy with another job is asked again each second, for up to a minute.
        /// </summary>
        public async Task<iReturnStatus> PrintToPrinter(IPPPrinter printer, IPPPrintJob job)
        {
            ServerPrintingOptions options = job.printOption;
            IppMessage request = new IppMessage(IppMessage.OperationPrintJob, printer.PrinterUri);
            // Uses the signed-in user when there is one, otherwise the operating-system account
            // name.
            request.Add(IppMessage.TagName, "requesting-user-name", context.Authenticated ? context.UserName : Environment.UserName);
            request.Add(IppMessage.TagName, "job-name", job.printDoc.DocName);
            request.Add(IppMessage.TagMimeType, "document-format", job.printDoc.MimeType ?? "application/octet-stream");
            // Everything after this goes into the job-template group instead of the operation
            // attributes.
            request.BeginGroup(IppMessage.TagJob);
            request.Add(IppMessage.TagInteger, "copies", options.Copies);
            // Indexed by the enum's numeric value, so the keyword order must follow
            // PrintMediaType. For example, LETTER (6) gives na_letter_8.5x11in.
            request.Add(IppMessage.TagKeyword, "media", mediaKeywords[(int)options.MediaType]);
            // Sent as the enum numbers 3 (portrait) or 4 (landscape).
            request.Add(IppMessage.TagEnum, "orientation-requested", (int)(options.LandscapeMode
                ? PrintPageOrientation.PRINT_PAGE_ORIENTATION_LANDSCAPE : PrintPageOrientation.PRINT_PAGE_ORIENTATION_PORTRAIT));
            request.Add(IppMessage.TagKeyword, "sides", options.Duplex ? "two-sided-long-edge" : "one-sided");
            request.Add(IppMessage.TagKeyword, "print-color-mode", options.Color ? "color" : "monochrome");

            // Built once, then reused unchanged for every retry.
            byte[] header = request.ToArray();
            // The attempt that first starts after this moment is the last.
            DateTime giveUp = DateTime.Now.AddMinutes(1);
            // Opening the file lies outside IPPSend's catch, so a missing or unreadable file
            // throws to the caller.
            using (FileStream document = File.OpenRead(job.printDoc.FullPath))
            {
                while (true)
                {
                    // Rewinds the file so that each retry sends it from the start;
                    // DocumentContent's declared length also relies on this.
                    document.Position = 0;
                    HttpContent content = new DocumentContent(header, document, context.progressCallBack);
                    iReturnStatus status = await IPPSend(printer, content, answer => job.JobId = answer.Get("job-id", 0));
                    // Only a busy printer is retried, meaning PRINTER_ERROR with IPP status
                    // 0x0507. For example, a busy answer at 59.5 s causes a one-second wait and
                    // one more try, and that result is returned whatever it is.
                    if (status.Status != iStatus.PRINTER_ERROR || status.ErrorCode != ServerErrorBusy || DateTime.Now >= giveUp)
                    {
                        return status;
                    }
                    await Task.Delay(1000);
                }
            }
        }

        /// <summary>
        /// HTTP failure keeps the HTTP code in ErrorCode. An IPP error answer gives PRINTER_ERROR
        /// with the IPP status. Only a successful answer reaches the callback.
        /// </summary>
        private async Task<iReturnStatus> IPPSend(IPPPrinter printer, HttpContent content, Action<IppMessage> read)
        {
            iReturnStatus status = new iReturnStatus();
            try
            {
                // ipp:// is HTTP on port 631 unless the URI names another port.
                UriBuilder target = new UriBuilder(printer.PrinterUri);
                if (target.Scheme == "ipp")
                {
                    target.Port = new Uri(printer.PrinterUri).IsDefaultPort ? 631 : target.Port;
                    target.Scheme = "http";
                }
                content.Headers.ContentType = new MediaTypeHeaderValue("application/ipp");
                using (HttpResponseMessage response = await httpClient.PostAsync(target.Uri, content))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        status.SetStatus(StatusOf(response.StatusCode), (int)response.StatusCode);
                        return status;
                    }
                    // A truncated or malformed body makes Parse throw, which the catch reports as
                    // a failure.
                    IppMessage answer = IppMessage.Parse(await response.Content.ReadAsByteArrayAsync());
                    if (!answer.IsSuccess)
                    {
                        Logger.Error("IPPSend() : Printer {0} answered IPP status 0x{1:X4}", printer.PrinterUri, answer.StatusCode);
                        status.SetStatus(iStatus.PRINTER_ERROR, answer.StatusCode);
                        return status;
                    }
                    // Exceptions from the callback are caught below as well, turning the status
                    // into a failure.
                    read(answer);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "IPPSend() : Request to printer {0} failed.", printer.PrinterUri);
                status.SetStatus(StatusOf(e));
            }
            return status;
        }

        private Task<iReturnStatus> RESTGet(string server, string path, Action<JsonElement> read)
        {
            // The saved sign-in goes only to the server it was made for.
            bool signedIn = context.Authenticated && String.Equals(context.Server, server, StringComparison.OrdinalIgnoreCase);
            // The comparison ignores case, so "PRINTSRV" matches a sign-in saved for "printsrv".
            // Any other server gets no credentials.
            return RESTGet(server, path, signedIn ? context.UserName : null, signedIn ? context.Password : null, read);
        }

        private async Task<iReturnStatus> RESTGet(string server, string path, string user, string password, Action<JsonElement> read)
        {
            iReturnStatus status = new iReturnStatus();
            Uri address;
            // The server text is pasted into the URL, so it is rejected when it alters the path or
            // carries user info. For example, "host/x" gives /x/api/... and "u@host" has user
            // info. Either case returns INVALIDSERVER without sending anything, while "host:8080"
            // passes.
            if (String.IsNullOrWhiteSpace(server) || !Uri.TryCreate("http://" + server + "/api/" + path, UriKind.Absolute, out address)
                || address.AbsolutePath != "/api/" + path || !String.IsNullOrEmpty(address.UserInfo))
            {
                status.SetStatus(iStatus.INVALIDSERVER);
                return status;
            }

            try
            {
                using (HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Get, address))
                {
                    if (user != null)
                    {
                        // For example, user "a" with password "b" sends the Base64 of "a:b". A
                        // null password gives "a:".
                        request.Headers.Authorization = new AuthenticationHeaderValue("Basic",
                            Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password)));
                    }
                    using (HttpResponseMessage response = await httpClient.SendAsync(request))
                    {
                        if (!response.IsSuccessStatusCode)
                        {
                            Logger.Error("RESTGet() : {0} answered HTTP {1}", address, (int)response.StatusCode);
                            status.SetStatus(StatusOf(response.StatusCode), (int)response.StatusCode);
                            return status;
                        }
                        // Calls without a callback never read the body, so any success code counts
                        // as success.
                        if (read != null)
                        {
                            // The document is disposed after the callback, so the callback must
                            // copy the values it needs instead of keeping elements.
                            using (JsonDocument json = JsonDocument.Parse(await response.Content.ReadAsStringAsync()))
                            {
                                read(json.RootElement);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "RESTGet() : Request to {0} failed.", address);
                status.SetStatus(StatusOf(e));
            }
            return status;
        }

        /// <summary>
        /// Only 401, 403 and 500 get a status of their own. Every other failing code becomes
        /// WEBSERVICEEXCEPTION, and the callers keep the number in ErrorCode.
        /// </summary>
        private static iStatus StatusOf(HttpStatusCode code)
        {
            switch (code)
            {
                case HttpStatusCode.Unauthorized:
                case HttpStatusCode.Forbidden:
                    return iStatus.PERMISSION_DENIED;
                case HttpStatusCode.InternalServerError:
                    return iStatus.INTERNAL_SERVER_ERROR;
                default:
                    return iStatus.WEBSERVICEEXCEPTION;
            }
        }

        /// <summary>
        /// A request that got no HTTP answer at all: no connection, or a name that does not resolve.
        /// </summary>
        private static iStatus StatusOf(Exception e)
        {
            // A request exception that carries an HTTP status code is treated like any other
            // failure.
            if (e is HttpRequestException && ((HttpRequestException)e).StatusCode == null)
            {
                return iStatus.UNREACHABLE;
            }
            if (e is UnauthorizedAccessException)
            {
                return iStatus.PERMISSION_DENIED;
            }
            return iStatus.WEBSERVICEEXCEPTION;
        }

        /// <summary>
        /// The IPP request followed by the document, sent in blocks with the share sent so far.
        /// </summary>
        private class DocumentContent : HttpContent
        {
            private readonly byte[] header;
            private readonly Stream document;
            private readonly ProgressNotifier progress;

            internal DocumentContent(byte[] header, Stream document, ProgressNotifier progress)
            {
                this.header = header;
                this.document = document;
                this.progress = progress;
            }

            protected override async Task SerializeToStreamAsync(Stream stream, TransportContext transport)
            {
                // The IPP header goes out first, then the file follows in 64 KB blocks.
                await stream.WriteAsync(header, 0, header.Length);
                byte[] buffer = new byte[64 * 1024];
                long sent = 0;
                int read;
                while ((read = await document.ReadAsync(buffer, 0, buffer.Length)) > 0)
                {
                    await stream.WriteAsync(buffer, 0, read);
                    sent += read;
                    if (progress != null)
                    {
                        // The percentage counts the file only, not the header. For example, a
                        // 200,000-byte file reports 32, 65, 98 and then 100.
                        progress((int)(sent * 100 / document.Length));
                    }
                }
            }

            protected override bool TryComputeLength(out long length)
            {
                // Declaring the length lets HttpClient send Content-Length instead of chunked
                // encoding. This assumes the stream starts at position 0.
                length = header.Length + document.Length;
                return true;
            }
        }
    }
}
