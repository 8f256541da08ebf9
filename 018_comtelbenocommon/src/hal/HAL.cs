/*
 * Builds hardware implementations from JSON and keeps them in the public properties of a concrete
 * HAL subclass. In loadHalFromJSON, each top-level JSON property name is matched to a public
 * property of the runtime type. The entry's "class" string is resolved to a type and created
 * through its parameterless constructor. The instance is then initialized with the event manager
 * and with its parameters converted to its configClass, and finally assigned to that property.
 * reset and dispose later reflect over all properties again, reaching every assigned interface,
 * including non-null elements of HALInterface arrays. instantiateHalInterfaceFor builds a single
 * named entry straight from a file, without needing a HAL instance.
 */
using System;
using com.telbeno.common.io;
using com.telbeno.common.log;
using com.telbeno.common.model;
using com.telbeno.common.storage;
using com.telbeno.common.utils;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Reflection;

namespace com.telbeno.common.hal
{
    public abstract class HAL
    {
        public static bool appExited = false;
        static readonly ILog logger = LoggerFactory.getLogger(typeof(HAL));
        /// <summary>
        /// Returns only the names whose setup threw. Names with no matching property are logged and
        /// skipped, so they are not in the returned list.
        /// </summary>
        public List<string> loadHalFromJSON(IOEventManager eventManager, JObject root)
        {
            List<string> failedHardware = new List<string>();
            foreach (var prop in root.Properties())
            {
                string name = prop.Name;
                // GetProperty with no binding flags finds public properties only and compares
                // names case-sensitively, so the JSON key must match the property name exactly.
                PropertyInfo pi = GetType().GetProperty(name);
                try
                {
                    if (pi != null)
                    {
                        HALInterfaceConfig config = prop.Value.ToObject<HALInterfaceConfig>();
                        // A class name that cannot be resolved gives null here. The FullName
                        // access below then throws, and the general catch records the name as
                        // failed.
                        Type implementationClass = Type.GetType(config.clazz);
                        logger.debug($"[HAL          ] Configuring {name} -> implementation {implementationClass.FullName} -> parameters {JsonUtils.toJson(config.parameters)}");
                        HALInterface implementation = (HALInterface)Activator.CreateInstance(implementationClass);
                        
                        
                        // A null parameters object or a failed conversion throws here, before the
                        // property is assigned, so the property keeps its earlier value.
                        implementation.initialize(eventManager, config.parameters.ToObject(implementation.configClass));
                        pi.SetValue(this, implementation);
                        logger.debug($"[HAL          ] {name} initialized");
                    } 
                    else
                    {
                        logger.error($"[HAL          ] {name} not found");
                    }
                }
                catch (SecurityException s)
                {
                    throw s;
                }
                catch (Exception e)
                {
                    logger.error($"[HAL          ] {name} not initialized correctly {e.Message}");
                    logger.error(e.StackTrace);
                    failedHardware.Add(name);
                }
            }

            return failedHardware;
        }

        /// <summary>
        /// The is-pattern already fails on null, so only assigned interfaces are collected. Null
        /// array slots are skipped separately.
        /// </summary>
        private List<HALInterface> hallInterfaces()
        {
            List<HALInterface> interfaces = new List<HALInterface>();
            foreach (var propertyInfo in GetType().GetProperties())
            {
                object value = propertyInfo.GetValue(this);
                if (value is HALInterface game && game != null)
                {
                    interfaces.Add(game);
                }
                else if (value is HALInterface[] array)
                {
                    foreach (HALInterface hal in array)
                    {
                        if(hal != null) interfaces.Add(hal);
                    }
                }
            }
            return interfaces;
        }

        /// <summary>
        /// No try/catch here, so an exception from one interface's reset stops the remaining
        /// interfaces from being reset.
        /// </summary>
        public void reset()
        {
            foreach (HALInterface hal in hallInterfaces())
            {
                hal.reset();
            }
        }
        
        /// <summary>
        /// Each dispose is wrapped separately, so one failing device is logged and the rest are
        /// still disposed.
        /// </summary>
        public void dispose()
        {
            foreach (HALInterface hal in hallInterfaces())
            {
                logger.debug("(disposing) " + hal.GetType());
                try
                {
                    hal.dispose();
                }
                catch (Exception e)
                {
                    logger.error("failed to dispose " + hal.GetType());
                    logger.error(e.Message);
                    logger.error(e.StackTrace);
                }
            }
        }
        
        /// <summary>
        /// Returns null when no top-level property equals targetName. Unlike loadHalFromJSON, any
        /// exception during creation or initialization propagates to the caller.
        /// </summary>
        public static HALInterface instantiateHalInterfaceFor(string targetName, string halFile, IOEventManager eventManager)
        {
            HALInterface instance = null;
            using (System.IO.StreamReader file = System.IO.File.OpenText(halFile))
            {
                using (Newtonsoft.Json.JsonTextReader reader = new Newtonsoft.Json.JsonTextReader(file))
                {
                    // The cast throws if the file's root JSON value is not an object.
                    JObject root = (JObject)Newtonsoft.Json.Linq.JObject.Load(reader);
                    foreach (var prop in root.Properties())
                    {
                        string name = prop.Name;
                        if (targetName.Equals(name))
                        {
                            HALInterfaceConfig config = prop.Value.ToObject<HALInterfaceConfig>();
                            Type implementationClass = Type.GetType(config.clazz);
                            logger.debug($"[HAL          ] Configuring {name} -> implementation {implementationClass.FullName} -> parameters {JsonUtils.toJson(config.parameters)}");
                            instance = (HALInterface)Activator.CreateInstance(implementationClass);
                            instance.initialize(eventManager, config.parameters.ToObject(instance.configClass));
                            logger.debug($"[HAL          ] {name} initialized");
                            // Only the first matching entry is built.
                            break;
                        }
                    }
                }
            }

            return instance;
        }
    }
}
