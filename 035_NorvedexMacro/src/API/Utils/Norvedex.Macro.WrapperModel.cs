using System;
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;

namespace Norvedex.Macro.API.Utils
{
/// <summary>
/// NorvedexSchedulerClient encapsulates a device and a port. The implementation includes methods to open and close the connection
/// </summary>
public class NorvedexSchedulerClient : NorvedexWrapperObject
{
   /// <summary>
   /// Accepts either a NorvedexRoot or an already resolved scheduler object, so callers can pass
   /// the root and let the wrapper find the scheduler itself.
   /// </summary>
   protected override void SetNativeObject( Object value )
   {
      NorvedexRoot root = value as NorvedexRoot;
      if (root != null)
      {
         // A root is never stored directly; its "SchedulerClient" property is read and that result
         // becomes the native object, so every later call goes to the scheduler and not the root.
         base.SetNativeObject(root.InvokePropertyGet<NorvedexWrapperObject>("SchedulerClient"));
      }
      else
      {
         // Anything that is not a NorvedexRoot, null included, is passed to the base unchanged.
         base.SetNativeObject(value);
      }
   }

   /// <summary>
   /// Connection State of Writer object. This value can also be read by using the Painel Norvedex replica. If the value is 0 the connection is closed, if the value is 1 the connection id opened. 
   /// </summary>
   public String State { get { return NativeObject.State(); } }
   /// <summary>
   /// Both accessors go straight to the native object through the dynamic binder, so a value the
   /// scheduler rejects surfaces only at run time.
   /// </summary>
   public Int32 ConnectionMode { set { NativeObject.ConnectionMode(value); } get { return NativeObject.ConnectionMode(); } }
   public Int32 DefaultUpdateMode { set { NativeObject.DefaultUpdateMode(value); } get { return NativeObject.DefaultUpdateMode(); } }
   /// <summary>
   /// Connects to the device. Once the connection is opened, the scheduler interacts with the Bancomat in order to obtain data to test the triggers.
   /// </summary>
   public void StartScheduler()
   {
      NativeObject.StartScheduler();
   }
   /// <summary>
   /// Disconnects from the device. Once closed, the scheduler no longer interacts with the Bancomat.
   /// </summary>
   public void StopScheduler()
   {
      NativeObject.StopScheduler();
   }
   /// <summary>
   /// Reload the device triggers, using the configuration file to load triggers that will be created during Scheduler execution. If the host checkbox is checked, this function is executed on demand whenever the trigger file changes. By default, this configuration is turned off, so invoke this function when you need to reload the trigger file in order to add or change Triggers already loaded during Scheduler execution.
   /// </summary>
   public void ReloadTriggers()
   {
      NativeObject.ReloadTriggers();
   }
   /// <summary>
   /// Creates and returns a new trigger to be added, updated or removed using the methods: AddTrigger(trigger), UpdateTrigger((trigger) and RemoveTrigger(triggerId).
   /// </summary>
   public NorvedexObject NewTrigger()
   {
      // CastIfAny converts the dynamic result to the wrapper type, so callers get a typed
      // NorvedexObject instead of a dynamic value.
      return CastIfAny<NorvedexObject>(NativeObject.NewTrigger());
   }
   /// <summary>
   /// Adds a trigger to the trigger collection used by the device. Future execution will consider the new trigger in the testing process.
   /// </summary>
   public void AddTrigger(NorvedexObject trigger, String options)
   {
      NativeObject.AddTrigger(trigger!=null ? trigger.NativeObject : null, options);
   }
   /// <summary>
   /// Removes a trigger from the device trigger collection. Future executions will not consider the test of that trigger removed.
   /// </summary>
   public void RemoveTrigger(NorvedexId triggerId, String options)
   {
      // A null triggerId is sent to the scheduler as null rather than throwing here; otherwise
      // only its Value is passed.
      NativeObject.RemoveTrigger(triggerId!=null ? triggerId.Value : null, options);
   }
   /// <summary>
   /// Update a trigger on the device trigger collection, If the trigger already exists, it will be updated with the new description and conditions. If it doesn’t, it will be created and added to the trigger collection
   /// </summary>
   public void UpdateTrigger(NorvedexObject trigger, String options)
   {
      NativeObject.UpdateTrigger(trigger!=null ? trigger.NativeObject : null, options);
   }
   /// <summary>
   /// Get a existing trigger on the device trigger collection
   /// </summary>
   public NorvedexObject GetTrigger(NorvedexId triggerId, String options)
   {
      // Same null handling as RemoveTrigger: the id's Value is sent, or null when no id is given.
      return CastIfAny<NorvedexObject>(NativeObject.GetTrigger(triggerId!=null ? triggerId.Value : null, options));
   }
   /// <summary>
   /// A collection of all the triggers used by the device. This collection should be a instance of an object known by the .NET library.
   /// </summary>
   public NorvedexCollection AllTriggers { get { return CastIfAny<NorvedexCollection>(NativeObject.GetAllTriggers()); } }
}
}
