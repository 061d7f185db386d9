/*
 * Collects validation error messages. The result counts as valid exactly when no message has been
 * added, so callers report errors by adding to ErrorMessages.
 */
namespace MediaProtect.Model
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    public class ValidationResult
    {
        public ValidationResult()
        {
            this.ErrorMessages = new List<string>();
        }

        [JsonProperty("isValid")]
        public bool IsValid
        {
            get { return this.ErrorMessages.Count == 0; }
        }

        [JsonProperty("errorMessages")]
        public List<string> ErrorMessages { get; private set; }
    }
}
