/*
 * Empty marker attribute that carries no data or behaviour of its own.
 */
using System;

namespace DALRETRO.Domain
{
    public class PresentedDocumentParameterAttribute : Attribute
	{
		public PresentedDocumentParameterAttribute()
		{

		}
	}
}
