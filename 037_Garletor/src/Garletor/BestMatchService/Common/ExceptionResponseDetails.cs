namespace Garletor.BestMatchService.Common
{
    /// <summary>
    /// Exception Detail Information 
    /// </summary>
    public class ExceptionResponseDetails
    {
        /// <summary>
        /// The name of the item that has caused the validation exception
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
        /// <summary>
        /// Code of the error
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "code")]
        public string Code { get; set; }
        /// <summary>
        /// Value that has caused the validation exception
        /// </summary>
        [Newtonsoft.Json.JsonProperty(PropertyName = "value")]
        public string Value { get; set; }

        /// <summary>
        /// String representatino of the exception
        /// </summary>
        /// <returns>String representation of the exception</returns>
        public override string ToString()
        {
            // Null fields print as empty text, e.g. "Name: engine, Code: , Value: " when only the
            // name arrived. This is the form joined into ExceptionResponse's Details text.
            return string.Format("Name: {0}, Code: {1}, Value: {2}", Name, Code, Value);
        }
    }
}
