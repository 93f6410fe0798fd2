/*
 * Stand-in for EPiServer's service location (the platform cannot be had here). The locator
 * registers every class marked [ServiceConfiguration] in the assemblies that use this stand-in,
 * the application's bin folder included, and builds each through the public constructor whose
 * parameters it can all resolve. Singletons are kept.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace EPiServer.ServiceLocation
{
    /// <summary>
    /// Only Transient and Singleton exist in this stub; EPiServer's ServiceInstanceScope has
    /// further scopes, such as Hybrid and Scoped, which cannot be registered here.
    /// </summary>
    public enum ServiceInstanceScope
    {
        Transient,
        Singleton
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ServiceConfigurationAttribute : Attribute
    {
        public ServiceConfigurationAttribute()
        {
        }

        public ServiceConfigurationAttribute(Type serviceType)
        {
            ServiceType = serviceType;
        }

        public Type ServiceType { get; set; }
        public ServiceInstanceScope Lifecycle { get; set; }
    }

    public struct Injected<T> where T : class
    {
        public T Service => ServiceLocator.Current.GetInstance<T>();
    }

    public class ServiceLocator
    {
        private static ServiceLocator _current;
        private readonly List<(Type Service, Type Implementation, ServiceInstanceScope Scope)> _registrations = new List<(Type, Type, ServiceInstanceScope)>();
        private readonly Dictionary<Type, object> _singletons = new Dictionary<Type, object>();

        public static ServiceLocator Current => _current ?? (_current = new ServiceLocator());

        private ServiceLocator()
        {
            var self = typeof(ServiceLocator).Assembly;
            foreach (var assembly in ApplicationAssemblies().Where(a => a == self || a.GetReferencedAssemblies().Any(n => n.Name == self.GetName().Name)))
            {
                foreach (var type in assembly.GetTypes().Where(t => t.IsClass && !t.IsAbstract))
                {
                    foreach (var attribute in type.GetCustomAttributes<ServiceConfigurationAttribute>(false))
                    {
                        _registrations.Add((attribute.ServiceType ?? type, type, attribute.Lifecycle));
                    }
                }
            }
        }

        private static IEnumerable<Assembly> ApplicationAssemblies()
        {
            var domain = AppDomain.CurrentDomain;
            var bin = domain.RelativeSearchPath ?? domain.BaseDirectory;
            foreach (var folder in bin.Split(Path.PathSeparator).Where(Directory.Exists))
            {
                foreach (var file in Directory.GetFiles(folder, "*.dll"))
                {
                    try
                    {
                        Assembly.Load(AssemblyName.GetAssemblyName(file));
                    }
                    catch (Exception)
                    {
                        // Not a managed assembly, or one that cannot be loaded here.
                    }
                }
            }
            return domain.GetAssemblies().Where(a => !a.IsDynamic);
        }

        public T GetInstance<T>() => (T)GetInstance(typeof(T));

        public IEnumerable<T> GetAllInstances<T>() =>
            _registrations.Where(r => r.Service == typeof(T)).Select(r => (T)Create(r)).ToList();

        public object GetInstance(Type serviceType)
        {
            var registration = _registrations.LastOrDefault(r => r.Service == serviceType);
            // An unregistered service throws InvalidOperationException in this stub, where
            // EPiServer's locator throws its ActivationException.
            if (registration.Implementation == null)
                throw new InvalidOperationException("No service is registered for " + serviceType.FullName);
            return Create(registration);
        }

        private bool CanResolve(Type type) => _registrations.Any(r => r.Service == type);

        private object Create((Type Service, Type Implementation, ServiceInstanceScope Scope) registration)
        {
            if (registration.Scope == ServiceInstanceScope.Singleton && _singletons.TryGetValue(registration.Implementation, out var existing))
                return existing;

            var constructor = registration.Implementation.GetConstructors()
                .Where(c => c.GetParameters().All(p => CanResolve(p.ParameterType)))
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault()
                ?? throw new InvalidOperationException("No constructor of " + registration.Implementation.FullName + " can be resolved");
            var instance = constructor.Invoke(constructor.GetParameters().Select(p => GetInstance(p.ParameterType)).ToArray());

            if (registration.Scope == ServiceInstanceScope.Singleton)
                _singletons[registration.Implementation] = instance;
            return instance;
        }
    }
}
