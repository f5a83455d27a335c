/*
 * Wraps a native CMain object owned by each instance and frees it through Dispose. It also offers
 * a check that throws unless a given assembly carries the same strong-name public key as the
 * executing assembly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Security;
using System.Security.Policy;

namespace NetUtils64
{
	public unsafe partial class NetLibrary : IDisposable
	{
		private CMain* m_main;
		private List<KeyInfo> m_keys;
		
		private void ReleaseResources()
		{
				CMain* main = this.m_main;
				// The field is set to null after deletion, so a repeated Dispose does not delete
				// the same pointer again.
				if (main != null)
				{
					Module1.gc(main);
					Module1.delete((void*)main);
					this.m_main = null;
				}
				
				{
					IDisposable disposableKeys = this.m_keys as IDisposable;
					if (disposableKeys != null) disposableKeys.Dispose();
				}
		}

		public void Protect(Assembly assembly)
		{
			StrongName strongName = NetLibrary.GetStrongName(assembly.Evidence);
			StrongName strongName2 = NetLibrary.GetStrongName(Assembly.GetExecutingAssembly().Evidence);
			// A missing strong name on either side also fails the check. The keys are compared by
			// their string form.
			if (strongName == null || strongName2 == null || strongName.PublicKey.ToString() != strongName2.PublicKey.ToString())
			{
				throw new SecurityException("Unauthorized execution detected, caller assemby unknown.");
			}
		}

		/// <summary>
		/// Returns the first StrongName in the evidence, or null if there is none.
		/// </summary>
		public static StrongName GetStrongName(Evidence evidence)
		{
			IEnumerator enumerator = evidence.GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					StrongName strongName = enumerator.Current as StrongName;
					if (strongName != null)
					{
						return strongName;
					}
				}
			}
			finally
			{
				// The enumerator is disposed even when the loop returns early.
				IDisposable disposable = enumerator as IDisposable;
				if (disposable != null) disposable.Dispose();
			}
			return null;
		}

		public uint GetStatinId()
		{
			// After Dispose this passes a null pointer.
			return Module1.gj(this.m_main);
		}

		protected virtual void Dispose(bool disposing)
		{
			// Native memory is released only when disposing is true.
			if (disposing)
			{
				this.ReleaseResources();
			}
		}

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
