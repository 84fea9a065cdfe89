/*
 * The API's validation error body and its conversion to translated text. ToTranslatedMessage looks
 * up each non-blank ErrorCode as a Translations resource key and appends each hit on its own line.
 * Untranslated codes, Field, Error and Message are ignored.
 */
using System.Collections.Generic;
using System.Text;
using BradaRio.Translations;

namespace BradaRio.Models.Validation
{
    public class ValidationErrorDto
    {
        public string Field { get; set; }
        public string Error { get; set; }
        public string ErrorCode { get; set; }
    }

    public class ValidationErrorsDto
    {
        public string Message { get; set; }
        public List<ValidationErrorDto> Errors { get; set; }

        public string ToTranslatedMessage()
        {
            var stringBuilder = new StringBuilder();

            // A null Errors list makes this loop throw; ToErrorMessage catches that and returns
            // null.
            foreach (var validationErrorDto in Errors)
            {
                if (!string.IsNullOrWhiteSpace(validationErrorDto.ErrorCode))
                {
                    var validationMessage = Translations.Translations.ResourceManager.GetString(validationErrorDto.ErrorCode);

                    if (validationMessage != null)
                    {
                        stringBuilder.AppendLine(validationMessage);
                    }
                }
            }

            return stringBuilder.ToString();
        }
    }
}
