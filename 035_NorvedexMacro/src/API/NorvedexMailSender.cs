/*
 * Wraps a native mail object: write-only properties set its subject, body, sender fields and
 * dialog mode, the list getters return its recipient and attachment lists, and the send methods
 * forward to its own send calls.
 */
using System.Collections.Generic;
// ReSharper disable once CheckNamespace

namespace Norvedex.Macro.API
{
    public class NorvedexMailSender : NorvedexWrapperObject
    {
        public string Subject { set => NativeObject.Subject = value; }

        public void EnableHtml(bool enableHtml)
        {
            // HTML mode is switched by calling the native method by name through invokeMethod,
            // with the flag as its argument.
            NativeObject.invokeMethod("EnableHtml", enableHtml);
        }

        public string Body { set => NativeObject.Body = value; }

        public string From { set => NativeObject.From = value; }

        public string Sender { set => NativeObject.Sender = value; }

        /// <summary>
        /// No setter exists, so this list cannot be replaced, only read from the native object.
        /// </summary>
        public List<string> Recipients
        {
            get => NativeObject.Recipients;
        }

        public List<string> RecipientsCc

        {
            get => NativeObject.RecipientsCc;
        }

        public List<string> RecipientsBcc
        {
            get => NativeObject.RecipientsBcc;
        }

        public List<string> Attachments
        {
            get => NativeObject.Attachments;
        }

        public bool IsDialogMode { set => NativeObject.DialogMode = value; }
        public void Send() { NativeObject.Send(); }

        public void MapiSend()
        { NativeObject.MAPISend(); }

        public void SmtpSend()
        { NativeObject.SMTPSend(); }
    }
}
