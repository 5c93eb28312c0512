/*
 * Holds a length and an iteration count that can be changed after construction. ToString prints
 * both as plain integers separated by a padded comma.
 */
namespace JallaNix.Workspace.Configuration
{
    public class LogarithmicInterval
    {
        private int iterations = 0;
        private int length = 0;
        public LogarithmicInterval(int length, int iterations)
        {
            this.length = length;
            this.iterations = iterations;
        }

        public int Iterations
        {
            get { return iterations; }
            set { iterations = value; }
        }

        public int Length
        {
            get { return length; }
            set { length = value; }
        }

        public override string ToString()
        {
            // With "###0", Length 1000 and Iterations 5 give "   1000    ,    5". There is no
            // digit grouping, and at least one digit is always printed.
            string ans = string.Format("   {0:###0}    ,    {1:###0}", Length, Iterations);
            return ans;
        }
    }
}
