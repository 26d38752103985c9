using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A <c>UniWebViewEdgeInsets</c> contains margins in pixels for the edge of the web view's position change animation.
/// </summary>
[System.Serializable]
public class UniWebViewEdgeInsets
{
	/// <summary>
	/// Top margin.
	/// </summary>
	public int top;
	
	/// <summary>
	/// Left margin.
	/// </summary>
	public int left;
	
	/// <summary>
	/// Bottom margin.
	/// </summary>
	public int bottom;
	
	/// <summary>
	/// Right margin.
	/// </summary>
	public int right;
	
	/// <summary>
	/// Init an instance with top, left, bottom and right margin values.
	/// </summary>
	/// <param name="aTop">top margin value in pixel</param>
	/// <param name="aLeft">left margin value in pixel</param>
	/// <param name="aBottom">bottom margin value in pixel</param>
	/// <param name="aRight">right margin value in pixel</param>
	public UniWebViewEdgeInsets (int aTop, int aLeft, int aBottom, int aRight)
	{
		top = aTop;
		left = aLeft;
		bottom = aBottom;
		right = aRight;
	}	
	
	#region Override & Equals

	public override int GetHashCode()
	{
		// Hash is the sum of the margins, so insets with the same total collide (1,2,3,4 and
		// 4,3,2,1 both hash from 10). Equals still tells them apart.
		return (top+left+bottom+right).GetHashCode();
	}
	
	public override bool Equals(object obj)
	{
		// The exact runtime type must match, so a subclass instance never equals a base instance.
		if(obj == null || GetType() != obj.GetType())
			return false;
		
		UniWebViewEdgeInsets insets = (UniWebViewEdgeInsets)obj;
		
		return (top == insets.top) && (left == insets.left) && (bottom == insets.bottom) && (right == insets.right);
	}

	/// <summary>
	/// ReferenceEquals is used so the null test does not call this operator again. Two nulls are
	/// equal; null and an instance are not.
	/// </summary>
	public static bool operator ==(UniWebViewEdgeInsets inset1, UniWebViewEdgeInsets inset2) {
		if (ReferenceEquals(inset1, null))
			return ReferenceEquals(inset2, null);
		return inset1.Equals(inset2);
	}

	public static bool operator !=(UniWebViewEdgeInsets inset1, UniWebViewEdgeInsets inset2) {
		return !(inset1 == inset2);
	}
	#endregion
}

/// <summary>
/// The struct contains URL, scheme, path and arguments of an URL request sent from the web view.
/// </summary>
public struct UniWebViewMessage
{
	/// <summary>
	/// Gets the raw original URL.
	/// </summary>
	/// <value>The original URL.</value>
	public string rawMessage { get; private set; }
	
	/// <summary>
	/// Gets the scheme part of the URL. This scheme is the one used to filter method of white url scheme in the web view. Typically this would be "uniwebview".
	/// </summary>
	/// <value>The scheme.</value>
	public string scheme { get; private set; }
	
	/// <summary>
	/// Gets the path part of the URL. This is the remaining part of the URL after "uniwebview://".
	/// </summary>
	/// <value>The path.</value>
	public string path { get; private set; }
	
	/// <summary>
	/// Gets the arguments of the URL. This is the key-value pair in the URL's GET request.
	/// </summary>
	/// <value>The arguments.</value>
	public Dictionary<string, string> args { get; private set; }
	
	/// <summary>
	/// Init a <c>UniWebViewMessage</c> with an url.
	/// </summary>
	/// <param name="rawMessage">The raw url string.</param>
	public UniWebViewMessage(string rawMessage) : this()
	{
		this.rawMessage = rawMessage;
		
		// Only the text before the first "://" becomes the scheme.
		string[] schemeSplit = rawMessage.Split(new string[]{"://"}, StringSplitOptions.None);
		
		// Without "://", scheme, path and args all stay null, so callers must check them before
		// use.
		if(schemeSplit.Length >= 2)
		{
			this.scheme = schemeSplit[0];
			string leftPart = string.Empty;
			for(int i=1; i<schemeSplit.Length; i++)
			{
				leftPart += schemeSplit[i];
			}
			
			// Only the text between the first and second '?' is read as the query.
			string[] pathSplit = leftPart.Split(new char[]{'?'});
			
			this.path = pathSplit[0];
			
			this.args = new Dictionary<string, string>();
			
			if(pathSplit.Length > 1)
			{
				string[] keyValuePair = pathSplit[1].Split(new char[]{'&'});
				
				foreach (var item in keyValuePair) {
					string[] keyValue = item.Split(new char[]{'='});
					// Items with no '=' are skipped. A repeated key keeps its last value. Only
					// values are unescaped, not keys.
					if(keyValue.Length > 1)
					{
						this.args[keyValue[0]] = WWW.UnEscapeURL(keyValue[1]);
					}
				}
			}
		}
		else
		{
			Debug.LogError("Bad url scheme. Can not be parsed to UniWebViewMessage: " + rawMessage);
		}
	}
}
