using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    /// <summary>
    /// Hands each operation's own known types (its ServiceKnownType attributes) to the serializers
    /// of its parts. Mono's formatter drops them for synchronous operations, so an object-typed
    /// value that holds an object[] fails without this; on .NET Framework it changes nothing.
    /// The client (ServiceWrapper) and the stand-in server both apply it to the contract.
    /// </summary>
    public class KnownTypesOperationBehavior : DataContractSerializerOperationBehavior
    {
        private readonly OperationDescription operation;

        public KnownTypesOperationBehavior(OperationDescription operation, DataContractFormatAttribute format)
            : base(operation, format)
        {
            this.operation = operation;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, knownTypes.Union(operation.KnownTypes).ToList());
        }

        /// <summary>
        /// Puts this behaviour in place of the default one on every operation of the contract (Mono
        /// adds no default one to the description).
        /// </summary>
        public static void Apply(ContractDescription contract)
        {
            foreach (OperationDescription operation in contract.Operations)
            {
                DataContractSerializerOperationBehavior current = operation.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                DataContractFormatAttribute format = current == null ? new DataContractFormatAttribute() : current.DataContractFormatAttribute;
                operation.Behaviors.Add(new KnownTypesOperationBehavior(operation, format));
            }
        }
    }
}
