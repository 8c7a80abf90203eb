/*
 * Adds to WPF's D3DImage one abstract method that each concrete subclass must implement.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace SolneDor.D3DImageExtension
{
	public abstract class D3DImageWrapper : D3DImage
	{
		/// <summary>
		/// The base class does nothing with the pointer; each subclass decides how it is used.
		/// </summary>
		public abstract void SolneDorSetBackBuffer(D3DResourceType backBufferType, IntPtr backBuffer);
	}
}
