/*
 * Turns a Refit ApiException into a message by reading its body as a ValidationErrorsDto and
 * translating its error codes. It returns null when there is no content or when reading or
 * translating throws, and an empty string when no code has a translation.
 */
using System;
using Acr.UserDialogs;
using BradaRio.Models.Validation;
using BradaRio.Services;
using BradaRio.Translations;
using BradaRio.Utilities;
using BradaRio.Views;
using Refit;
using Splat;
using Xamarin.Forms;

namespace BradaRio.Helpers
{
    public static class ApiExceptionExtensions
    {
        public static string ToErrorMessage(this ApiException apiException)
        {
            string errorMessage;
            if (apiException.HasContent)
            {
                try
                {
                    var contentAsAsync = apiException.GetContentAsAsync<ValidationErrorsDto>().Result;

                    errorMessage = contentAsAsync.ToTranslatedMessage();
                }
                catch (Exception)
                {
                    errorMessage = null;

                }
            }
            else
            {
                return null;
            }

            return errorMessage;
        }
    }
}
