using System.Collections.Generic;
namespace Caltetix.Protocol
{
    /// <summary>
    /// Collects every non-empty response line in arrival order.
    /// </summary>
    public abstract class ComplexLoggerCommand : LoggerCommand
    {
        private List<string> _responses = new List<string>();
        protected ComplexLoggerCommand(string id) : base(id) { }
        public List<string> Responses
        {
            get { return _responses; }
        }

        /// <summary>
        /// Set a response
        /// </summary>
        /// <param name="response"></param>
        public override void SetResponse(string response)
        {
            Program.Log.Debug("ComplexLoggerCommand: " + response);

            // Null and empty lines are logged but not stored.
            if (response != null && response.Length > 0)
            {
                _responses.Add(response);
            }
        }
        /// <summary>
        /// Complex commands always expect multiline response
        /// </summary>
        public bool IsMultilineResponseExpected
        {
            get { return true; }
        }

        /// <summary>
        /// Call this method to dispose of response field on garbage collection (as opposed to doing it in dispose method).
        /// This method assists in maintaining a low memory profile.
        /// Setting this field to null will effectively remove the entire response String from memory which was probably used only temporarily
        /// in the HandleResponse method and maybe is irrelatant at this point.
        /// </summary>
        public void ClearResponses()
        {
            _responses.Clear();
            // After this, Responses returns null, and SetResponse would throw, so call it only
            // once the command is finished.
            _responses = null;
        }

        
    }
}
