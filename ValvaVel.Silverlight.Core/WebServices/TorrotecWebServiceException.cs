/*
 * Exception for a service fault with no local mapping, keeping the fault code name in
 * ExceptionType and its namespace in AssemblyName, as ServiceExceptionTranslator passes them.
 */
using System;

namespace ValvaVel.Silverlight.Core.WebServices
{
    public sealed class TorrotecWebServiceException : TorrotecServiceException
    {
        public TorrotecWebServiceException()
        {
        }

        public TorrotecWebServiceException(string message)
            : this(message, null, null, null)
        {
        }

        public TorrotecWebServiceException(string message, Exception innerException)
            : this(message, innerException, null, null)
        {
        }

        public TorrotecWebServiceException(string message, Exception innerException, string exceptionType, string assemblyName)
            : base(message, innerException)
        {
            ExceptionType = exceptionType;
            AssemblyName = assemblyName;
        }

        /// <summary>
        /// Both are set only through the four-argument constructor; the other constructors leave
        /// them null.
        /// </summary>
        public string ExceptionType { get; private set; }
        public string AssemblyName { get; private set; }
    }
}
