// MonoPInvokeCallbackAttribute.cs
using System;

// Attribute used to annotate the Objective-C delegate that is called from native code.
// This is required when running Ahead-of-Time compiled, notably on iOS

public class MonoPInvokeCallbackAttribute : Attribute 
{
	private Type type;
	public MonoPInvokeCallbackAttribute (Type t){ type = t; }
}
