/*
 * Converts the error of a completed asynchronous service call into a local exception and throws
 * it. CheckServiceFault is the entry point. For typed faults it calls TranslateFault, which looks
 * up the fault code name in a table built once in the static constructor and creates the mapped
 * exception by reflection. When the name is unknown it falls back to TorrotecWebServiceException.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ServiceModel;
using ValvaVel.Silverlight.Core.WebServices;

namespace ValvaVel.Silverlight.Core.WebServices
{
    /// <summary>
    /// Service Exception Translator
    /// </summary>
    public static class ServiceExceptionTranslator
    {
        /// <summary>
        /// Static Constructor to map exception types
        /// </summary>
        static ServiceExceptionTranslator()
        {
            // Keys are full type names, compared exactly against fault code names. Each mapped
            // type needs a constructor taking a string, and one taking a string and an Exception
            // for faults with an inner exception.
            exceptionMappings = new Dictionary<string, Type>();
            exceptionMappings.Add("ValvaVel.ConfigurationException", typeof (ConfigurationException));
            exceptionMappings.Add("ValvaVel.InstallException", typeof (InstallException));
            exceptionMappings.Add("ValvaVel.Torrotec.Security.HostNameMissingException", typeof (HostNameMissingException));
            exceptionMappings.Add("ValvaVel.Torrotec.Security.TorrotecSecurityException", typeof (TorrotecSecurityException));
            exceptionMappings.Add("ValvaVel.Torrotec.Security.TorrotecAuthenticationException", typeof (TorrotecAuthenticationException));
            exceptionMappings.Add("ValvaVel.Torrotec.Security.TorrotecAuthorizationException", typeof (TorrotecAuthorizationException));
            exceptionMappings.Add("ValvaVel.Torrotec.Security.TicketException", typeof (TicketException));
            exceptionMappings.Add("ValvaVel.Torrotec.Security.TicketExpiredException", typeof (TicketExpiredException));
            exceptionMappings.Add("ValvaVel.Torrotec.Security.TicketNotFoundException", typeof (TicketNotFoundException));
            exceptionMappings.Add("ValvaVel.Torrotec.Security.TorrotecResourceException", typeof (TorrotecResourceException));
            exceptionMappings.Add("ValvaVel.Torrotec.Security.ResourceExistsException", typeof (ResourceExistsException));
            exceptionMappings.Add("ValvaVel.Torrotec.Security.ResourceInUseException", typeof (ResourceInUseException));
            exceptionMappings.Add("ValvaVel.Torrotec.Security.ResourceNotFoundException", typeof (ResourceNotFoundException));
            exceptionMappings.Add("System.ServiceModel.CommunicationException", typeof (CommunicationException));
            exceptionMappings.Add("System.ServiceModel.EndpointNotFoundException", typeof (EndpointNotFoundException));
            exceptionMappings.Add("System.ServiceModel.CommunicationObjectFaultedException", typeof (CommunicationObjectFaultedException));
            exceptionMappings.Add("System.InvalidOperationException", typeof (System.InvalidOperationException));
            exceptionMappings.Add("System.TimeoutException", typeof (System.TimeoutException));
        }

        /// <summary>
        /// Translate and Throw Service Faults
        /// </summary>
        /// <typeparam name="TFaultDetail">Type of expected Fault Detail</typeparam>
        /// <param name="e">AsyncCompletedEventArgs to handle</param>
        public static void CheckServiceFault<TFaultDetail>(AsyncCompletedEventArgs e)
        {
            // A call that completed without error returns quietly.
            if (e.Error != null)
            {
                // Checked first because FaultException<TFaultDetail> derives from
                // CommunicationException; in the other order every typed fault would be reported
                // as a configuration problem.
                if (e.Error is FaultException<TFaultDetail>)
                {
                    throw TranslateFault(e.Error as FaultException<TFaultDetail>);
                }

                // Any other communication failure, including a fault whose detail type differs
                // from TFaultDetail, becomes a ConfigurationException holding the original as its
                // inner exception.
                if (e.Error is CommunicationException)
                {
                    throw new ConfigurationException("There was an error communicating with the server. Please check your web service connection settings.", e.Error);
                }

                // Errors of any other type are thrown unchanged.
                throw e.Error;
            }
        }

        private static Exception TranslateFault<TFaultDetail>(FaultException<TFaultDetail> fault)
        {
            object[] parameters;
            // The argument count picks the constructor that Activator.CreateInstance calls: one
            // argument selects (string), two select (string, Exception).
            if (fault.InnerException == null)
            {
                parameters = new object[] {fault.Message};
            }
            else
            {
                parameters = new object[] {fault.Message, fault.InnerException};
            }

            // For example, a code name of "System.TimeoutException" maps to TimeoutException and
            // yields new TimeoutException(fault.Message).
            Type exceptionType = MapExceptionType(fault.Code.Name);

            if (exceptionType != null)
            {
                // If the mapped type lacks the matching constructor, CreateInstance throws
                // MissingMethodException instead of returning.
                return Activator.CreateInstance(exceptionType, parameters) as System.Exception;
            }
            
            // Just in case someone throws an exception and we have no mapping
            return new TorrotecWebServiceException(fault.Message, fault.InnerException, fault.Code.Name, fault.Code.Namespace);
        }

        private static Type MapExceptionType(string type)
        {
            // A null result sends TranslateFault to its fallback.
            if (exceptionMappings.ContainsKey(type))
                return exceptionMappings[type];

            return null;
        }

        /// <summary>
        /// Filled in the static constructor and only read afterwards.
        /// </summary>
        private static Dictionary<string, Type> exceptionMappings;
    }
}
