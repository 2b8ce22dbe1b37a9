// ServiceWrapper<T>: crea el canal WCF (net.tcp) hacia un servicio del servidor de aplicaciones.
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
	/// <summary>
	/// Canal hacia el servicio en la dirección base dada (p. ej. net.tcp://localhost:8523/).
	/// Cada instancia tiene su propia ChannelFactory.
	/// </summary>
	public class ServiceWrapper<T>
	{
		public T Channel { get; private set; }

		public ServiceWrapper(string direccion, string servicio)
		{
			// El contrato exige sesión (SessionMode.Required), por eso net.tcp sin seguridad.
			ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(new Uri(new Uri(direccion), servicio)));
			KnownTypesOperationBehavior.ApplyTo(factory.Endpoint);
			Channel = factory.CreateChannel();
		}
	}

	/// <summary>
	/// Da al serializador los tipos conocidos de la propia operación ([ServiceKnownType(typeof(object[]))]),
	/// que el formateador de Mono omite en las operaciones síncronas.
	/// </summary>
	public class KnownTypesOperationBehavior : DataContractSerializerOperationBehavior
	{
		OperationDescription operation;

		public KnownTypesOperationBehavior(OperationDescription operation) : base(operation)
		{
			this.operation = operation;
		}

		public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
		{
			return base.CreateSerializer(type, name, ns, operation.KnownTypes);
		}

		/// <summary>
		/// Pone este comportamiento en lugar del DataContractSerializerOperationBehavior de cada operación.
		/// </summary>
		public static void ApplyTo(ServiceEndpoint endpoint)
		{
			foreach (OperationDescription op in endpoint.Contract.Operations)
			{
				op.Behaviors.Remove<DataContractSerializerOperationBehavior>();
				op.Behaviors.Add(new KnownTypesOperationBehavior(op));
			}
		}
	}
}
