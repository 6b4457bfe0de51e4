// Stand-in for the ABP package Volo.Abp.Autofac (with the Castle part of Volo.Abp.Castle.Core),
// which NuGet does not serve here. Own code on Autofac.Extensions.DependencyInjection and Castle.Core:
// it builds the ABP application's container, autowires public settable properties, runs the
// services' OnRegistered actions and puts the interceptors they add in front of the service.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autofac;
using Autofac.Builder;
using Autofac.Core;
using Autofac.Extensions.DependencyInjection;
using Castle.DynamicProxy;
using Microsoft.Extensions.DependencyInjection;
using Volo.Abp.Autofac;
using Volo.Abp.DependencyInjection;

namespace Volo.Abp
{
    public static class AbpAutofacAbpApplicationCreationOptionsExtensions
    {
        public static void UseAutofac(this AbpApplicationCreationOptions options)
        {
            options.Services.AddSingleton<IServiceProviderFactory<ContainerBuilder>>(new AbpAutofacServiceProviderFactory());
        }
    }
}

namespace Volo.Abp.Autofac
{
    public class AbpAutofacServiceProviderFactory : IServiceProviderFactory<ContainerBuilder>
    {
        private static readonly ProxyGenerator ProxyGenerator = new();

        public ContainerBuilder CreateBuilder(IServiceCollection services)
        {
            var builder = new ContainerBuilder();
            var registrationActions = services.GetRegistrationActionList();
            IServiceCollection others = new ServiceCollection();

            foreach (var descriptor in services)
            {
                if (descriptor.IsKeyedService)
                {
                    others.Add(descriptor);
                }
                else if (descriptor.ImplementationType != null)
                {
                    RegisterType(builder, descriptor, registrationActions);
                }
                else if (descriptor.ImplementationFactory != null)
                {
                    var factory = descriptor.ImplementationFactory;
                    builder.Register(context => factory(context.Resolve<IServiceProvider>()))
                        .As(descriptor.ServiceType)
                        .ExternallyOwned()
                        .SetLifetime(descriptor.Lifetime);
                }
                else
                {
                    builder.RegisterInstance(descriptor.ImplementationInstance!).As(descriptor.ServiceType).ExternallyOwned();
                }
            }

            // Adds IServiceProvider, IServiceScopeFactory and the keyed services.
            builder.Populate(others);
            return builder;
        }

        public IServiceProvider CreateServiceProvider(ContainerBuilder containerBuilder)
        {
            return new AutofacServiceProvider(containerBuilder.Build());
        }

        private static void RegisterType(ContainerBuilder builder, ServiceDescriptor descriptor, ServiceRegistrationActionList registrationActions)
        {
            var serviceType = descriptor.ServiceType;
            var implementationType = descriptor.ImplementationType!;

            // Open generic implementations are registered without running the OnRegistered
            // actions, so they get no interceptors and never reach callbacks such as the data seed
            // contributor list. ABP's Autofac integration applies its registration conventions to
            // open generics as well.
            if (implementationType.IsGenericTypeDefinition)
            {
                builder.RegisterGeneric(implementationType).As(serviceType)
                    .PropertiesAutowired(AbpPropertySelector.Instance)
                    .SetLifetime(descriptor.Lifetime);
                return;
            }

            var context = new OnServiceRegistredContext(serviceType, implementationType, null);
            foreach (var action in registrationActions)
            {
                action(context);
            }

            var interceptorTypes = context.Interceptors.ToArray();
            if (interceptorTypes.Length == 0)
            {
                builder.RegisterType(implementationType).As(serviceType)
                    .PropertiesAutowired(AbpPropertySelector.Instance)
                    .SetLifetime(descriptor.Lifetime);
                return;
            }

            if (serviceType.IsInterface)
            {
                builder.RegisterType(implementationType).As(serviceType)
                    .PropertiesAutowired(AbpPropertySelector.Instance)
                    .OnActivating(e => e.ReplaceInstance(ProxyGenerator.CreateInterfaceProxyWithTargetInterface(
                        serviceType, e.Instance, CreateInterceptors(e.Context, interceptorTypes))))
                    .SetLifetime(descriptor.Lifetime);
                return;
            }

            // A class proxy derives from the implementation, so it is built by the container with the
            // interceptors as its first constructor argument.
            var proxyType = ProxyGenerator.ProxyBuilder.CreateClassProxyType(implementationType, Type.EmptyTypes, ProxyGenerationOptions.Default);
            builder.RegisterType(proxyType).As(serviceType)
                .WithParameter(new ResolvedParameter(
                    (parameter, _) => parameter.ParameterType == typeof(IInterceptor[]),
                    (_, c) => CreateInterceptors(c, interceptorTypes)))
                .PropertiesAutowired(AbpPropertySelector.Instance)
                .SetLifetime(descriptor.Lifetime);
        }

        private static IInterceptor[] CreateInterceptors(IComponentContext context, Type[] interceptorTypes)
        {
            return interceptorTypes
                .Select(type => (IInterceptor)new AsyncDeterminationInterceptor(
                    new AbpAsyncInterceptorAdapter((Volo.Abp.DynamicProxy.IAbpInterceptor)context.Resolve(type))))
                .ToArray();
        }
    }

    internal static class AbpRegistrationBuilderExtensions
    {
        public static IRegistrationBuilder<TLimit, TActivatorData, TStyle> SetLifetime<TLimit, TActivatorData, TStyle>(
            this IRegistrationBuilder<TLimit, TActivatorData, TStyle> registration, ServiceLifetime lifetime)
        {
            return lifetime switch
            {
                ServiceLifetime.Singleton => registration.SingleInstance(),
                ServiceLifetime.Scoped => registration.InstancePerLifetimeScope(),
                _ => registration.InstancePerDependency()
            };
        }
    }

    /// <summary>
    /// Injects public settable properties that are still unset, unless marked [DisablePropertyInjection].
    /// </summary>
    internal class AbpPropertySelector : IPropertySelector
    {
        public static AbpPropertySelector Instance { get; } = new();

        public bool InjectProperty(PropertyInfo propertyInfo, object instance)
        {
            return propertyInfo.SetMethod?.IsPublic == true
                   && !propertyInfo.PropertyType.IsValueType
                   && propertyInfo.GetIndexParameters().Length == 0
                   && !propertyInfo.IsDefined(typeof(DisablePropertyInjectionAttribute), true)
                   && propertyInfo.GetValue(instance) == null;
        }
    }
}
