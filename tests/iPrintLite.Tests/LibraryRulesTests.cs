/*
 * Checks library rules the app relies on: which file extensions are supported and their MIME
 * types, conversion between the UI and print enums, how a return status derives its result, and
 * that every status has a localized message.
 */
using System;
using iPrint.Localization;
using iPrint.Net;
using iPrint.Print;
using Xunit;

namespace iPrintLite.Tests
{
    public class LibraryRulesTests
    {
        [Fact]
        public void SupportedFileTypesTellTypesApartAndGiveTheirMimeTypes()
        {
            // IsSupported accepts an extension with or without its dot and in either case; an
            // empty one is refused.
            Assert.True(SupportedFileTypes.IsSupported(".PDF"));
            Assert.True(SupportedFileTypes.IsSupported("docx"));
            Assert.False(SupportedFileTypes.IsSupported(".exe"));
            Assert.False(SupportedFileTypes.IsSupported(""));
            // GetMimeType takes the extension without its dot and gives null, not an exception,
            // for an unsupported one.
            Assert.Equal("application/pdf", SupportedFileTypes.GetMimeType("pdf"));
            Assert.Equal("text/plain", SupportedFileTypes.GetMimeType("txt"));
            Assert.Equal("image/jpeg", SupportedFileTypes.GetMimeType("jpg"));
            Assert.Null(SupportedFileTypes.GetMimeType("exe"));
            Assert.True(SupportedFileTypes.FileIcons.ContainsKey("unknown"));
        }

        [Fact]
        public void ConvertKeepsPaperSizeAndOrientationAcrossTheEnums()
        {
            // Each paper size must convert to the media type of the same name and back to itself.
            foreach (UIPrintPaperSize size in Enum.GetValues(typeof(UIPrintPaperSize)))
            {
                PrintMediaType media = size.Convert<PrintMediaType>();
                Assert.Equal(size.ToString(), media.ToString());
                Assert.Equal(size, media.Convert<UIPrintPaperSize>());
            }
            Assert.Equal(UIPrintPageOrientation.Landscape, PrintPageOrientation.PRINT_PAGE_ORIENTATION_LANDSCAPE.Convert<UIPrintPageOrientation>());
            // The test also pins the numeric value of Landscape.
            Assert.Equal(4, (int)UIPrintPageOrientation.Landscape);
        }

        [Fact]
        public void ReturnStatusResultFollowsStatus()
        {
            iReturnStatus status = iReturnStatus.SuccessStatus();
            Assert.True(status.IsSuccess);

            // A warning already turns Result to FAILURE and IsSuccess to false.
            status.SetStatus(iStatus.WARNING);
            Assert.Equal(iResult.FAILURE, status.Result);
            Assert.False(status.IsSuccess);

            status.SetStatus(iStatus.SUCCESS, 0);
            Assert.Equal(iResult.SUCCESS, status.Result);
        }

        [Fact]
        public void EveryStatusHasItsOwnLocalizedMessage()
        {
            // Each status needs a message that is not empty, not just its enum name, and not
            // shared with another status.
            var messages = new System.Collections.Generic.HashSet<string>();
            foreach (iStatus status in Enum.GetValues(typeof(iStatus)))
            {
                string message = status.GetLocaleMessage();
                Assert.False(string.IsNullOrEmpty(message));
                Assert.NotEqual(status.ToString(), message);
                Assert.True(messages.Add(message), status + " repeats another status's message");
            }
        }
    }
}
