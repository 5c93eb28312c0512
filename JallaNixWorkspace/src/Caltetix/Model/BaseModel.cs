namespace Caltetix.Model
{
    /// <summary>
    /// Base model to all model elements in the application
    /// </summary>
    public abstract class BaseModel
    {
        /// <summary>
        /// Protected so only derived model classes can construct it.
        /// </summary>
        protected BaseModel()
        {
        }
    }
}
