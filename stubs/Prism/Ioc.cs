// Stand-in for Prism.Ioc (Prism.Core / Prism.DryIoc.Forms): a small container with constructor injection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Prism.Mvvm;
using Xamarin.Forms;

namespace Prism.Ioc
{
    /// <summary>
    /// Prism's IContainerRegistry also registers singletons and instances under a name; in this
    /// stub only transient registrations take a name.
    /// </summary>
    public interface IContainerRegistry
    {
        void Register(Type from, Type to);

        void Register(Type from, Type to, string name);

        void RegisterSingleton(Type from, Type to);

        void RegisterInstance(Type type, object instance);
    }

    /// <summary>
    /// Prism's IContainerProvider also resolves a named registration with parameter overrides,
    /// which this stub has no member for.
    /// </summary>
    public interface IContainerProvider
    {
        object Resolve(Type type);

        object Resolve(Type type, params (Type Type, object Instance)[] parameters);

        object Resolve(Type type, string name);

        bool IsRegistered(Type type);
    }

    public static class IContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider)
        {
            return (T)provider.Resolve(typeof(T));
        }
    }

    public static class IContainerRegistryExtensions
    {
        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry containerRegistry) where TTo : TFrom
        {
            containerRegistry.Register(typeof(TFrom), typeof(TTo));
            return containerRegistry;
        }

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry containerRegistry) where TTo : TFrom
        {
            containerRegistry.RegisterSingleton(typeof(TFrom), typeof(TTo));
            return containerRegistry;
        }

        public static IContainerRegistry RegisterInstance<T>(this IContainerRegistry containerRegistry, T instance)
        {
            containerRegistry.RegisterInstance(typeof(T), instance);
            return containerRegistry;
        }

        // Pages are registered under their navigation name as named Page registrations.
        public static IContainerRegistry RegisterForNavigation<TView>(this IContainerRegistry containerRegistry, string name = null) where TView : Page
        {
            containerRegistry.Register(typeof(Page), typeof(TView), name ?? typeof(TView).Name);
            return containerRegistry;
        }

        public static IContainerRegistry RegisterForNavigation<TView, TViewModel>(this IContainerRegistry containerRegistry, string name = null) where TView : Page
        {
            ViewModelLocator.Register(typeof(TView), typeof(TViewModel));
            return containerRegistry.RegisterForNavigation<TView>(name);
        }

        // Dialog views are registered under their dialog name as named View registrations.
        public static IContainerRegistry RegisterDialog<TView>(this IContainerRegistry containerRegistry, string name = null) where TView : View
        {
            containerRegistry.Register(typeof(View), typeof(TView), name ?? typeof(TView).Name);
            return containerRegistry;
        }
    }

    internal class ResolutionException : InvalidOperationException
    {
        public ResolutionException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }

    internal class Container : IContainerProvider, IContainerRegistry
    {
        private class Registration
        {
            public Type To;
            public bool Singleton;
            public object Instance;
        }

        private readonly object gate = new object();
        private readonly Dictionary<Type, Registration> registrations = new Dictionary<Type, Registration>();
        private readonly Dictionary<(Type, string), Type> namedRegistrations = new Dictionary<(Type, string), Type>();

        public void Register(Type from, Type to)
        {
            lock (gate)
            {
                registrations[from] = new Registration { To = to };
            }
        }

        public void Register(Type from, Type to, string name)
        {
            lock (gate)
            {
                namedRegistrations[(from, name)] = to;
            }
        }

        public void RegisterSingleton(Type from, Type to)
        {
            lock (gate)
            {
                registrations[from] = new Registration { To = to, Singleton = true };
            }
        }

        public void RegisterInstance(Type type, object instance)
        {
            lock (gate)
            {
                registrations[type] = new Registration { To = instance?.GetType() ?? type, Singleton = true, Instance = instance };
            }
        }

        public bool IsRegistered(Type type)
        {
            lock (gate)
            {
                return registrations.ContainsKey(type);
            }
        }

        public object Resolve(Type type)
        {
            return Resolve(type, new (Type, object)[0]);
        }

        public object Resolve(Type type, string name)
        {
            Type to;
            lock (gate)
            {
                if (!namedRegistrations.TryGetValue((type, name), out to))
                {
                    throw new ResolutionException($"Nothing is registered as {type.FullName} under the name '{name}'.");
                }
            }

            return Build(to, new (Type, object)[0]);
        }

        // Overrides apply to the constructor of the type asked for, not to what it depends on.
        public object Resolve(Type type, params (Type Type, object Instance)[] parameters)
        {
            foreach (var parameter in parameters)
            {
                if (parameter.Type == type)
                {
                    return parameter.Instance;
                }
            }

            Registration registration;
            lock (gate)
            {
                registrations.TryGetValue(type, out registration);
            }

            if (registration == null)
            {
                if (!IsBuildable(type))
                {
                    throw new ResolutionException($"Cannot resolve {type.FullName}: it is not registered and is not a concrete class.");
                }

                return Build(type, parameters);
            }

            if (!registration.Singleton)
            {
                return Build(registration.To, parameters);
            }

            lock (gate)
            {
                if (registration.Instance == null)
                {
                    registration.Instance = Build(registration.To, new (Type, object)[0]);
                }

                return registration.Instance;
            }
        }

        private static bool IsBuildable(Type type)
        {
            return type.IsClass && !type.IsAbstract && type != typeof(string) && !type.ContainsGenericParameters;
        }

        private bool CanResolve(ParameterInfo parameter, (Type Type, object Instance)[] overrides)
        {
            var type = parameter.ParameterType;
            return parameter.HasDefaultValue || overrides.Any(o => o.Type == type) || IsRegistered(type) || IsBuildable(type);
        }

        // Uses the public constructor with the most parameters that can all be supplied.
        private object Build(Type type, (Type Type, object Instance)[] overrides)
        {
            var constructors = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).ToList();
            if (constructors.Count == 0)
            {
                throw new ResolutionException($"Cannot resolve {type.FullName}: it has no public constructor.");
            }

            var constructor = constructors.FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p, overrides)));
            if (constructor == null)
            {
                var missing = constructors[0].GetParameters().First(p => !CanResolve(p, overrides));
                throw new ResolutionException($"Cannot resolve {type.FullName}: constructor parameter '{missing.Name}' of type {missing.ParameterType.FullName} is not registered.");
            }

            var arguments = new List<object>();
            foreach (var parameter in constructor.GetParameters())
            {
                var overridden = overrides.Where(o => o.Type == parameter.ParameterType).ToList();
                if (overridden.Count > 0)
                {
                    arguments.Add(overridden[0].Instance);
                }
                else if (parameter.HasDefaultValue && !IsRegistered(parameter.ParameterType))
                {
                    arguments.Add(parameter.DefaultValue);
                }
                else
                {
                    try
                    {
                        arguments.Add(Resolve(parameter.ParameterType));
                    }
                    catch (ResolutionException e)
                    {
                        throw new ResolutionException($"Cannot resolve {type.FullName}: constructor parameter '{parameter.Name}' ({parameter.ParameterType.FullName}) failed. {e.Message}", e);
                    }
                }
            }

            try
            {
                return constructor.Invoke(arguments.ToArray());
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }
    }
}
