using System;

namespace JallaNix.Workspace.Configuration
{
    /**
     * Base of the objects held by a project (data loggers, holes, modems, networks,
     * addressable strings); they sort by their ordinal position.
     */
    public abstract class ProjectChildConfig : BaseConfigObject, IComparable
    {
        protected ProjectChildConfig(string id, ConfigurationType type)
            : base(id, type)
        {
        }

        public void SetOrdinal(int position)
        {
            OrdinalPosition = position;
        }

        public int CompareTo(object obj)
        {
            return OrdinalPosition.CompareTo(((ProjectChildConfig)obj).OrdinalPosition);
        }
    }
}
