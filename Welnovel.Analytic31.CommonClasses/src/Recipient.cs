using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Welnovel.Analytic31.CommonClasses
{
	public class Recipient
	{
		public string Address; 
		public string DisplayName; 
		public MapiMailMessage.RecipientType RecipientType = MapiMailMessage.RecipientType.To; 
    
		public Recipient(string address)
		{
			Address = address; 
		} 
    
		public Recipient(string address, string displayName)
		{
			Address = address; 
			DisplayName = displayName; 
		} 
    
		public Recipient(string address, MapiMailMessage.RecipientType recipientType)
		{
			Address = address; 
			RecipientType = recipientType; 
		} 
    
		public Recipient(string address, string displayName, MapiMailMessage.RecipientType recipientType)
		{
			Address = address; 
			DisplayName = displayName; 
			RecipientType = recipientType; 
		}

		/// <summary> This is an internal method and should not be used by user code. 
		///  Returns an interop representation of this object</summary>
		/// <returns></returns> 
		internal MapiMailMessage.MAPIHelperInterop.MapiRecipDesc GetInteropRepresentation()
		{
			MapiMailMessage.MAPIHelperInterop.MapiRecipDesc interopRecipient = new MapiMailMessage.MAPIHelperInterop.MapiRecipDesc(); 
			// Without a display name, the address goes into Name and Address is left unset.
			if (DisplayName == null)
			{
				interopRecipient.Name = Address; 
			}
			else
			{
				interopRecipient.Name = DisplayName; 
				interopRecipient.Address = Address; 
			} 
			// The enum's numeric values are passed straight through as the MAPI recipient class.
			interopRecipient.RecipientClass = (int)RecipientType; 
			return interopRecipient; 
		}
	}

	public class RecipientCollection:CollectionBase
	{
		public void Add(Recipient value)
		{
			List.Add(value);
		} 
    
		public void Add(string address)
		{
			Add(new Recipient(address));
		} 
    
		public void Add(string address, string displayName)
		{
			Add(new Recipient(address, displayName));
		} 

		public void Add(string address, MapiMailMessage.RecipientType recipientType)
		{
			Add(new Recipient(address, recipientType));
		} 
    
		public void Add(string address, string displayName, MapiMailMessage.RecipientType recipientType)
		{
			Add(new Recipient(address, displayName, recipientType));
		}

		public Recipient this[int index]
		{
			get
			{
				return(Recipient)(List[index]);
			} 
		} 

		internal InteropRecipientCollection GetInteropRepresentation()
		{
			return new InteropRecipientCollection(this);
		}

		/// <summary> 
		/// Internally used structure that represents a Recipient for interop 
		/// code.  Contains conversions for typical strings to BSTR and 
		/// array of structures that represent each recipient 
		/// This must be an internal structure! 
		/// </summary> 
		internal struct InteropRecipientCollection:IDisposable
		{
			private IntPtr _handle; 
			private int _count; 

			public InteropRecipientCollection(RecipientCollection outer)
			{
				_count = outer.Count; 
				// An empty collection gives a zero handle, which Dispose treats as nothing to
				// free.
				if (_count == 0)
				{
					_handle = IntPtr.Zero; 
				}
				else
				{
					// allocate enough memory for the entire array of MapiRecipDesc objects 
					int structSize = Marshal.SizeOf(typeof(MapiMailMessage.MAPIHelperInterop.MapiRecipDesc)); 
					// All Count structures sit back to back in one block. Dispose walks the block
					// with the same stride, so both places must compute the size the same way.
					_handle = Marshal.AllocHGlobal(_count * structSize); 
        
					// create each MapiRecipDesc and copy to the allocated memory 
					IntPtr ptr = _handle; 
					foreach (object currentRecipient in outer)
					{
						// fDeleteOld is false because the memory is fresh from AllocHGlobal and
						// holds no earlier structure to release.
						Marshal.StructureToPtr(((Recipient) currentRecipient).GetInteropRepresentation(), ptr, false);
						ptr = IntPtr.Add(ptr, structSize); 
					} 
				} 
			} 

			public IntPtr Handle
			{
				get
				{
					return _handle;
				}
			} 

			public void Dispose()
			{
				if (_handle != IntPtr.Zero)
				{
					// deallocate each item 
					Type recipDescType = typeof (MapiMailMessage.MAPIHelperInterop.MapiRecipDesc); 
					int structSize = Marshal.SizeOf(recipDescType); 
					IntPtr ptr = _handle; 
					for (int index = 0; index < _count; index++)
					{
						// Free the strings that StructureToPtr marshalled into each entry before
						// the block itself is released. Reversing the order would read freed
						// memory.
						Marshal.DestroyStructure(ptr, recipDescType);
						ptr = IntPtr.Add(ptr, structSize); 
					}
					Marshal.FreeHGlobal(_handle);
					// Zeroing the handle and count makes a second Dispose of this same value
					// harmless. Because this is a struct, a copy keeps the old handle, so only one
					// copy may be disposed.
					_handle = IntPtr.Zero;
					_count = 0; 
				} 
			} 
		} 
		
	}
}
