/*
 * Carries an HTTP failure as an exception with a string code and domain alongside the message. The
 * one-argument constructor leaves both as the empty strings set by the field initializers.
 */
using System;
namespace RenleRia.Net
{
    public class GCHttpException : System.Exception
    {
        public GCHttpException (string message) : base(message)
        {
        }

        public GCHttpException (string code, string domain, string message = null) : base(message)
        {
            m_domain = domain;
            m_code = code;
        }

        private string    m_code = string.Empty;
        private string    m_domain = string.Empty;

        public  string Code {
            get {
                return m_code;
            }
        }

        public  string Domain {
            get {
                return m_domain;
            }
        }

        public override string ToString ()
        {
            // Shows only the code and domain; the message is left out.
            return string.Format ("[GCHttpException: Code={0}, Domain={1}]", Code, Domain);
        }
    }
}
