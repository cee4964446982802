// Stand-in for the publishing SDK (TabTale): the [Inject] attribute and the injector.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace TabTale
{
    [AttributeUsage(AttributeTargets.Property)]
    public class InjectAttribute : Attribute
    {
    }

    /// <summary>
    /// One shared instance per type for the whole process; an interface gets its stand-in, a
    /// class is created on first request and injected in turn.
    /// </summary>
    public static class Injector
    {
        private static readonly Dictionary<Type, Type> s_StandIns = new Dictionary<Type, Type>
        {
            { typeof(ISocialService), typeof(SocialService) },
            { typeof(IBillingService), typeof(BillingService) },
        };
        private static readonly Dictionary<Type, object> s_Instances = new Dictionary<Type, object>();

        public static T Get<T>()
        {
            return (T)Get(typeof(T));
        }

        public static object Get(Type type)
        {
            Type standIn;
            if (s_StandIns.TryGetValue(type, out standIn))
            {
                type = standIn;
            }

            object instance;
            if (!s_Instances.TryGetValue(type, out instance))
            {
                instance = Activator.CreateInstance(type, true);
                s_Instances[type] = instance;
                Inject(instance);
            }
            return instance;
        }

        /// <summary>
        /// Fills every [Inject] property, public or not.
        /// </summary>
        public static void Inject(object target)
        {
            foreach (var property in target.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (property.IsDefined(typeof(InjectAttribute), true))
                {
                    property.SetValue(target, Get(property.PropertyType));
                }
            }
        }

        /// <summary>
        /// Forgets every instance, so the next request creates new ones.
        /// </summary>
        public static void Reset()
        {
            s_Instances.Clear();
        }
    }
}
