using System;
using DrameLio.GSAPI.Entities;

namespace DrameLio.GSAPI.Server
{
	/// <summary>
	/// A ResourceBaseEntity represents a resource in ResourceManagement. 
	/// </summary>
	public class ResourceBaseEntity : Item
	{
		private Guid? _uniqueId;

		/// <summary>
		/// Gets or sets the unique identifier.
		/// </summary>
		/// <value>The unique identifier.</value>
		public Guid? UniqueId
		{
			get => _uniqueId;
			set {
				// Nullable equality is true when both are null, so an equal value, null included,
				// leaves the field untouched.
				if (value == _uniqueId) return;
				_uniqueId = value; 
			}
		}
		
		/// <summary>
		/// Gets or sets the parent resource group-path.
		///
		/// I.e ResourceGroup1/ResourceGroup2
		/// </summary>
		/// <value>The parent resource group path.</value>
		public String ParentResourceGroupPath { get; set; }
	}
}
