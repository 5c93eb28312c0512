/*
 * Event data holding two strings, Name and Type, each empty unless a constructor sets it;
 * BorderedPanel fills them differently for each event it raises.
 */
using System;

namespace BelveLio
{
    public class StatusEventArgs : System.EventArgs
    {
        private string _name = "";
        private string _type = "";


        /// <summary>
        /// Leaves Type empty.
        /// </summary>
        public StatusEventArgs( string name)
        {
            _name = name;
        }

        public StatusEventArgs( string name, string type)
        {
            _name = name;
            _type = type;
        }

        public string Name
        {
            get
            {
                return _name;
            }
        }

        public string Type
        {
            get
            {
                return _type;
            }
        }
    }
}
