// Stand-in for Unity.ServiceLocation's UnityServiceLocator (the package is not served): the common service locator
// over a Unity container, as 013's design module (AldeTro.cs) uses it.
using System;
using System.Collections.Generic;
using CommonServiceLocator;

namespace Unity.ServiceLocation
{
    public class UnityServiceLocator : ServiceLocatorImplBase, IDisposable
    {
        private IUnityContainer _container;

        public UnityServiceLocator(IUnityContainer container)
        {
            _container = container;
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            return _container.Resolve(serviceType, key);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return _container.ResolveAll(serviceType);
        }

        public void Dispose()
        {
            if (_container == null) { return; }
            _container.Dispose();
            _container = null;
        }
    }
}
