using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace ValvaVel.Silverlight.Core.WebServices
{
  /// <summary>
  /// Builds WCF client proxies whose binding is chosen by the URI scheme. Only the exact strings
  /// "http" and "https" are accepted; any other scheme throws ArgumentException.
  /// </summary>
  public static class ServiceProxyFactory
  {
    #region Fields

    /// <summary>
    /// Limit in bytes on a received message: 4,096,000 bytes is about 3.9 MiB. Both the basic and
    /// the binary bindings use it.
    /// </summary>
    private const int DefaultMaxReceiveMessageSize = 4096000;
    /// <summary>
    /// In seconds. Each binding turns it into a TimeSpan for SendTimeout.
    /// </summary>
    private const int SendTimeout = 90;

    #endregion Fields

    #region Methods

    /// <summary>
    /// Creates a service proxy with a basic http binding.
    /// </summary>
    /// <example>
    ///   MyProxy = ServiceProxyFactory.CreateProxy<MyProxy>(new Uri("http://myproxy.example/service.svc"))
    /// </example>
    public static T CreateProxy<T>(Uri serviceLocation) where T : ICommunicationObject
    {
      return (ServiceProxyFactory.CreateProxy<T>(serviceLocation, false));
    }

    /// <summary>
    /// Creates a service proxy with either a basic http binding or a binary binding.
    /// </summary>
    /// <param name="useBinaryBinding">The flag used to indicate whether or not to create a binary binding or a basic binding.</param>
    /// <example>
    ///   MyProxy = ServiceProxyFactory.CreateProxy<MyProxy>(new Uri("http://myproxy.example/service.svc"))
    /// </example>
    public static T CreateProxy<T>(Uri serviceLocation, bool useBinaryBinding) where T : ICommunicationObject
    {
      var endpointAdress = new EndpointAddress(serviceLocation);
      Binding binding = ServiceProxyFactory.createBindingFromServiceLocation(serviceLocation.Scheme, useBinaryBinding);

      // Activator picks the proxy constructor by these argument types, so T must have a public
      // (Binding, EndpointAddress) constructor or creation fails.
      return ServiceProxyFactory.createService<T>(new object[] { binding, endpointAdress });
    }

    /// <summary>
    /// Creates a binding based off the service location and whether a binary bidning or basic binding is sought.
    /// </summary>
    /// <param name="useBinaryBinding">The flag to indicate whether or not a binary binding should be used.</param>
    /// <param name="serviceLocation">The uri location of the service to point the created binding at.</param>
    public static Binding CreateBindingFromServiceLocation(Uri serviceLocation, bool useBinaryBinding)
    {
      return ServiceProxyFactory.createBindingFromServiceLocation(serviceLocation.Scheme, useBinaryBinding);
    }

    private static Binding createBindingFromServiceLocation(string scheme, bool useBinaryBinding)
    {
      if (!useBinaryBinding)
      {
        return createBasicBindingFromServiceLocation(scheme);
      }

      return createBinaryBindingFromServiceLocation(scheme);
    }

    private static Binding createBasicBindingFromServiceLocation(string scheme)
    {
      if (scheme.Equals("http"))
      {
        var binding = new BasicHttpBinding(BasicHttpSecurityMode.None) { MaxReceivedMessageSize = DefaultMaxReceiveMessageSize };
        binding.SendTimeout = TimeSpan.FromSeconds(ServiceProxyFactory.SendTimeout);
        return binding;
      }
      else if (scheme.Equals("https"))
      {
        // Transport mode makes the binding depend on HTTPS, so it must stay paired with the
        // "https" scheme.
        var binding = new BasicHttpBinding(BasicHttpSecurityMode.Transport) { MaxReceivedMessageSize = DefaultMaxReceiveMessageSize };
        binding.SendTimeout = TimeSpan.FromSeconds(ServiceProxyFactory.SendTimeout);
        return binding;
      }
      else
      {
        throw new ArgumentException("The service location scheme is not a supported value: " + scheme);
      }
    }

    private static Binding createBinaryBindingFromServiceLocation(string scheme)
    {
      if (scheme.Equals("http"))
      {
        // Order matters here: the encoding element is added before the transport element, which
        // has to be last in the custom binding's element collection.
        var bindElements = new BindingElementCollection();
        bindElements.Add(new BinaryMessageEncodingBindingElement());

        var transport = new HttpTransportBindingElement();
        transport.MaxReceivedMessageSize = DefaultMaxReceiveMessageSize;
        bindElements.Add(transport);

        var binding = new CustomBinding(bindElements);
        binding.SendTimeout = TimeSpan.FromSeconds(ServiceProxyFactory.SendTimeout);

        return binding;
      }
      else if (scheme.Equals("https"))
      {
        var bindElements = new BindingElementCollection();
        bindElements.Add(new BinaryMessageEncodingBindingElement());

        var transport = new HttpsTransportBindingElement();
        transport.MaxReceivedMessageSize = DefaultMaxReceiveMessageSize;
        bindElements.Add(transport);

        var binding = new CustomBinding(bindElements);
        binding.SendTimeout = TimeSpan.FromSeconds(ServiceProxyFactory.SendTimeout);
        return binding;
      }
      else
      {
        throw new ArgumentException("The service location scheme is not a supported value: " + scheme);
      }
    }

    /// <summary>
    /// An exception thrown inside the proxy constructor comes back wrapped in a
    /// TargetInvocationException.
    /// </summary>
    private static T createService<T>(params object[] args)
    {
      return (T)Activator.CreateInstance(typeof(T), args);
    }

    #endregion Methods
  }
}
