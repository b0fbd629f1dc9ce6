using System;

namespace Misazo.Afis.FingerCode3.Enums
{
    /// <summary>
    /// StringValue Attribute
    /// </summary>
    class StringValueAttribute : System.Attribute
    {

        /// <summary>
        /// Text attached to one enum member, used when that member is exchanged as a string.
        /// </summary>
        private string _value;

        public StringValueAttribute(string value)
        {
            _value = value;
        }


        /// <summary>
        /// Property to get the string value
        /// </summary>
        public string Value
        {
            get { return _value; }
        }
    }

}
