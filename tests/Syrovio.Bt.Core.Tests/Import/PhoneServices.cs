/*
 * Puts app info, file store, dialogs and crypto in one object so an import can run without a
 * device. The app flavour is fixed at construction. Each confirmation is answered yes and its
 * message recorded in order. The first alert and the first prompt complete two tasks that tests
 * await, and every prompt is answered with cancel. Binary stream reading copies the stream into
 * memory and SHA-1 is computed for real. The string-reading, MD5, encryption and other dialog
 * members throw NotSupportedException, and the loading indicator calls do nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmCross.Plugin.File;
using Syrovio.Bt.Core.Contracts;

namespace Syrovio.Bt.Core.Tests.Import
{
    /// <summary>
    /// What the phone gives the import: the app flavour, dialogs that answer yes, note each alert and cancel the
    /// password prompt, file access, and SHA-1 (a backup here is never encrypted).
    /// </summary>
    internal sealed class PhoneServices : MvxFileStoreBase, IAppInfo, IUserDialogs, ILuxEyeFileStoreAsync, ICryptographyService
    {
        /// <summary>
        /// RunContinuationsAsynchronously stops the test's awaiting code from running inline inside
        /// Alert, on the import's call stack.
        /// </summary>
        private readonly TaskCompletionSource<string> _alert = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        /// <summary>
        /// Same reason for the prompt task: the awaiting test resumes off the import's stack.
        /// </summary>
        private readonly TaskCompletionSource<string> _prompt = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);

        public PhoneServices(AppType appType) => AppType = appType;

        public AppType AppType { get; }
        public string Version => "1.0";
        public string ApplicationName => "Bt Control";

        /// <summary>
        /// Messages in the order ConfirmAsync was called; because every call answers true, the
        /// import always goes past a question.
        /// </summary>
        public List<string> Confirmations { get; } = new List<string>();

        /// <summary>The first alert shown: the import's outcome.</summary>
        public Task<string> Alerted => _alert.Task;

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            // TrySetResult keeps only the first message; later alerts neither replace it nor
            // throw, so Alerted reports the first outcome.
            _alert.TrySetResult(message);
            return null;
        }

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null)
        {
            Confirmations.Add(message);
            return Task.FromResult(true);
        }

        /// <summary>The first prompt shown, answered with cancel.</summary>
        public Task<string> Prompted => _prompt.Task;

        public Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", InputType inputType = InputType.Default, CancellationToken? cancelToken = null)
        {
            // Same first-only rule as Alert; the result (false, empty text) is a cancelled prompt,
            // so a caller asking for a password gets none.
            _prompt.TrySetResult(message);
            return Task.FromResult(new PromptResult(false, string.Empty));
        }

        public Task<TryResult<byte[]>> TryReadStreamAsBinaryAsync(Stream inputStream) => TryReadStreamAsBinaryAsync(inputStream, CancellationToken.None);

        /// <summary>
        /// Copies everything left in the input and reports success; a failing or cancelled copy
        /// throws instead of returning a false result.
        /// </summary>
        public async Task<TryResult<byte[]>> TryReadStreamAsBinaryAsync(Stream inputStream, CancellationToken cancellationToken)
        {
            using (var memory = new MemoryStream())
            {
                await inputStream.CopyToAsync(memory, cancellationToken);
                return TryResult.Create(true, memory.ToArray());
            }
        }

        /// <summary>
        /// A new SHA1 per call, disposed afterwards, returns a 20-byte digest; the import tests
        /// build the backup's checksum with this same method.
        /// </summary>
        public byte[] ComputeSha1(byte[] input)
        {
            using (var sha1 = SHA1.Create())
            {
                return sha1.ComputeHash(input);
            }
        }

        /// <summary>
        /// Reaching any of these members fails the test with NotSupportedException instead of
        /// passing silently.
        /// </summary>
        public Task<TryResult<string>> TryReadStreamAsStringAsync(Stream inputStream) => throw new NotSupportedException();
        public Task<TryResult<string>> TryReadStreamAsStringAsync(Stream inputStream, CancellationToken cancellationToken) => throw new NotSupportedException();
        public string ComputeMd5(string input) => throw new NotSupportedException();
        public byte[] ComputeMd5(byte[] input) => throw new NotSupportedException();
        public byte[] Encrypt(byte[] dataToEncrypt, string encryptionPassword) => throw new NotSupportedException();
        public byte[] Decrypt(byte[] encryptedData, string encryptionPassword) => throw new NotSupportedException();
        public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null) => throw new NotSupportedException();
        public Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null) => throw new NotSupportedException();
        public Task<PromptResult> PromptAsync(PromptConfig config, CancellationToken? cancelToken = null) => throw new NotSupportedException();
        public IDisposable ActionSheet(ActionSheetConfig config) => throw new NotSupportedException();
        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons) => throw new NotSupportedException();
        public Task<DatePromptResult> DatePromptAsync(DatePromptConfig config, CancellationToken? cancelToken = null) => throw new NotSupportedException();
        /// <summary>
        /// ShowLoading and HideLoading do nothing, so an import may show and hide progress freely.
        /// </summary>
        public void ShowLoading(string title = null, MaskType? maskType = null) { }
        public void HideLoading() { }
        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null) => throw new NotSupportedException();
        public IProgressDialog Progress(ProgressDialogConfig config) => throw new NotSupportedException();
        public IDisposable Toast(string title, TimeSpan? dismissTimer = null) => throw new NotSupportedException();
    }
}
