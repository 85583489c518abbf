using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using Vienna.Core.Services;
using WelmeVel.Api.Utility;

namespace WelmeVel.Core.Helper
{
    /// <summary>
    /// Turns the exceptions of a web call into a message for the user. Each Configure call adds a
    /// kind of exception; the first one that matches gives ErrorMessage.
    /// </summary>
    public class ExceptionHandler
    {
        private readonly ITranslationService translationService;
        private readonly IOBDialogService dialogService;
        private readonly Func<ExceptionHandler, Task<bool>> handler;
        private readonly string defaultMessage;
        private readonly List<Func<Exception, string>> messageBuilders = new List<Func<Exception, string>>();

        public ExceptionHandler(ITranslationService translationService, IOBDialogService dialogService, string defaultMessage)
            : this(translationService, dialogService, null, defaultMessage)
        {
        }

        public ExceptionHandler(ITranslationService translationService, IOBDialogService dialogService,
            Func<ExceptionHandler, Task<bool>> handler, string defaultMessage)
        {
            this.translationService = translationService;
            this.dialogService = dialogService;
            this.handler = handler;
            this.defaultMessage = defaultMessage;
        }

        public string ErrorMessage { get; private set; }

        /// <summary>
        /// Backend errors: the messages the server sent, else the default message.
        /// </summary>
        public ExceptionHandler ConfigureAspException()
        {
            messageBuilders.Add(e => e is AspException aspException
                ? aspException.Error?.Error?.Count > 0 ? string.Join(Environment.NewLine, aspException.Error.Error) : defaultMessage
                : null);
            return this;
        }

        /// <summary>
        /// Sign-in errors: the description the sign-in service sent, else the default message.
        /// </summary>
        public ExceptionHandler ConfigureIdentityException()
        {
            messageBuilders.Add(e => e is IdentityException identityException
                ? string.IsNullOrEmpty(identityException.Error?.ErrorDescription) ? defaultMessage : identityException.Error.ErrorDescription
                : null);
            return this;
        }

        /// <summary>
        /// Any other exception: the default message.
        /// </summary>
        public ExceptionHandler ConfigureException()
        {
            messageBuilders.Add(e => defaultMessage);
            return this;
        }

        /// <summary>
        /// Returns false when no configured kind matches. The handler runs first; the message is also
        /// shown in a dialog unless hideDialog is set.
        /// </summary>
        public async Task<bool> HandleExceptions(Exception exception, bool hideDialog = false)
        {
            ErrorMessage = messageBuilders.Select(build => build(exception)).FirstOrDefault(message => message != null);
            if (ErrorMessage == null)
            {
                return false;
            }

            var handled = handler == null || await handler(this);
            if (!hideDialog)
            {
                await dialogService.ShowInfoDialog(translationService.Translate("lbl_error"), ErrorMessage, translationService.Translate("bt_okay"));
            }

            return handled;
        }
    }
}
