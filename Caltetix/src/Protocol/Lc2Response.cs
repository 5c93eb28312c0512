namespace Caltetix.Protocol
{
	/// <summary>
	/// Summary description for Lc2Response.
	/// </summary>
    public abstract class Lc2Response : LoggerCommand
	{
        /// <summary>
        /// Only subclasses can create it; they pass the message id.
        /// </summary>
        protected Lc2Response(string id)
            : base(id)
        {
        }
	} // end class
} // end namespace
