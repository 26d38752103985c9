/*
 * Divides the screen into viewports for up to four players, one per SplitscreenCamera in the
 * scene. GetViewportRect counts those cameras, turns the requesting camera's ViewportID into a
 * 1-based position in ViewportID order, optionally lowers graphics quality by one level per extra
 * player, and returns the rectangle for that position. The split direction is worked out once from
 * the screen's aspect and stored in SplitMode, and the quality baseline is read once and cached,
 * so both are shared by every camera's request.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public enum SplitscreenMode
{
	AutoDetect,
	ForceHorizontal,
	ForceVertical
}

/// <summary>
/// Singleton instance that manages Splitscreen worlds.
/// </summary>
public class SplitscreenManager : MonoBehaviour
{
	/// <summary>
	/// When AutoDetect, the first GetViewportRect call overwrites this with the detected mode, so
	/// later calls keep that result unless it is set back to AutoDetect.
	/// </summary>
	public static SplitscreenMode SplitMode = SplitscreenMode.AutoDetect;
	
	/// <summary>
	/// When true, the request for player 1's rectangle also sets the quality level.
	/// </summary>
	public static bool DegradeQuality = true;
	public static IQualityHandler QualityHandler = new DefaultQualityHandler();
	
	public static List<MultiAudioListener> listeners = new List<MultiAudioListener>();
	
	/// <summary>
	/// -1 means not read yet. Caching the first level read means each later degrade starts from the
	/// same baseline, so repeated calls don't compound: a baseline of 5 with three players always
	/// gives 3.
	/// </summary>
	static int defaultQualitySetting = -1;

	/// <summary>
	/// Provides an accurate ordering of the viewport for splitscreen by
	/// remapping the viewprort id based on the sorted list of splitscreen cameras.
	/// </summary>
	/// <returns>A viewport id remapped for ordering accuracy.</returns>
	/// <param name="id">Identifier.</param>
	public static int RemapViewportID(int id)
	{
		SplitscreenCamera[] splitscreenCams = GetSortedSplitscreenCams();
		
		// Positions are 1-based. For example, cameras with IDs 7, 2 and 5 sort to 2, 5, 7, so ID 5
		// maps to 2.
		int i = 1;
		
		foreach(SplitscreenCamera cam in splitscreenCams)
		{
			if(cam.ViewportID == id)
				return i;
			
			i++;
		}
		
		// An ID with no matching camera gets the same slot as the first camera.
		return 1;
	}

	public static Rect GetViewportRect(int playerID)
	{
		// Each call scans the scene twice: once here to count cameras and once in RemapViewportID
		// to sort them.
		int playerCount = CountPlayers();
		
		int remapId = RemapViewportID(playerID);
		
		if(defaultQualitySetting == -1)
		{
			defaultQualitySetting = QualityHandler.GetQualityLevel();
		}
		
		// degrade quality depending on the amount of players in game
		int newQuality = defaultQualitySetting - (playerCount-1);
		
		// first player
		if(remapId == 1 && DegradeQuality)
		{
			// Applied only for player 1, so one layout pass sets quality once. With one player,
			// newQuality equals the baseline.
			QualityHandler.SetQualityLevel(newQuality);
		}
		
		if(SplitMode == SplitscreenMode.AutoDetect)
		{
			// Uses the screen size in pixels, so the decision follows the aspect ratio at the time
			// of the first call.
			SplitMode = GetSplitMode(new Rect(0,0,Screen.width,Screen.height));
		}
		
		// A count of 0 arises when no SplitscreenCamera exists. In that case, and above four
		// players, the whole screen is returned.
		switch(playerCount)
		{
			case 2:
				return GetViewportRectTwoPlayer(remapId);
			case 3:
				return GetViewportRectThreePlayer(remapId);
			case 4:
				return GetViewportRectFourPlayer(remapId);
			case 1:
				return new Rect(0,0,1,1);
			case 0:
				Debug.LogWarning("Player '0' is not a valid player number, did you mean to use '1'?");
				return new Rect(0,0,1,1);
			default:
				Debug.LogWarning("More than four players is not supported in splitscreen!");
				return new Rect(0,0,1,1);
		}
	}

	static SplitscreenCamera[] GetSortedSplitscreenCams()
	{
		SplitscreenCamera[] splitscreenCams = (SplitscreenCamera[])FindObjectsOfType(typeof(SplitscreenCamera));
		
		// Sort the Splitscreen Cam array by viewport ID
		int[] viewportIds = new int[splitscreenCams.Length];
		
		for(int i=0; i<splitscreenCams.Length; i++)
		{
			viewportIds[i] = splitscreenCams[i].ViewportID;
		}
		
		// Array.Sort with a key array reorders the cameras alongside their IDs. Cameras sharing an
		// ID have no fixed order.
		Array.Sort(viewportIds, splitscreenCams);
		
		return splitscreenCams;
	}

	static int CountPlayers()
	{
		return FindObjectsOfType(typeof(SplitscreenCamera)).Length;
	}

	/// <summary>
	/// Stacked mode puts player 1 in the upper half; side-by-side mode puts player 1 on the left.
	/// Every other ID gets the second half.
	/// </summary>
	static Rect GetViewportRectTwoPlayer(int playerId)
	{
		if(SplitMode == SplitscreenMode.ForceHorizontal)
		{
			Rect[] viewportRects = SplitHorizontal(new Rect(0,0,1,1));
			
			if(playerId == 1)
			{
				return viewportRects[0];
			}
			else
			{
				return viewportRects[1];
			}
		}
		else
		{
			Rect[] viewportRects = SplitVertical(new Rect(0,0,1,1));
			
			if(playerId == 1)
			{
				return viewportRects[0];
			}
			else
			{
				return viewportRects[1];
			}
		}
	}

	/// <summary>
	/// Player 1 gets a full half, and players 2 and 3 share the other half, split the other way.
	/// Stacked gives 1 on top with 2 and 3 below, left and right; side by side gives 1 on the left
	/// with 2 over 3 on the right.
	/// </summary>
	static Rect GetViewportRectThreePlayer(int playerId)
	{
		if(SplitMode == SplitscreenMode.ForceHorizontal)
		{
			Rect[] viewportRects = SplitHorizontal(new Rect(0,0,1,1));
			
			Rect[] horizontalRects = SplitVertical(viewportRects[1]);
			if(playerId == 1)
			{
				return viewportRects[0];
			}
			else if(playerId == 2)
			{
				return horizontalRects[0];
			}
			else
			{
				return horizontalRects[1];
			}		
		}
		else
		{
			Rect[] viewportRects = SplitVertical(new Rect(0,0,1,1));
			
			Rect[] verticalRects = SplitHorizontal(viewportRects[1]);
			if(playerId == 1)
			{
				return viewportRects[0];
			}
			else if(playerId == 2)
			{
				return verticalRects[0];
			}
			else
			{
				return verticalRects[1];
			}		
		}
	}

	/// <summary>
	/// Splits the screen in pixels, then normalises each rectangle. Stacked mode places 1 top-left,
	/// 2 bottom-left, 3 bottom-right and 4 top-right; side-by-side places 1 top-left, 2 top-right,
	/// 3 bottom-right and 4 bottom-left. Any ID above 3 gets player 4's rectangle.
	/// </summary>
	static Rect GetViewportRectFourPlayer(int playerId)
	{
		if(SplitMode == SplitscreenMode.ForceHorizontal)
		{
			Rect[] splitHoriz = SplitHorizontal(new Rect(0,0,Screen.width,Screen.height));
			
			Rect[] viewportRects = SplitVertical(splitHoriz[0]);
			Rect[] verticalRects = SplitVertical(splitHoriz[1]);
			
			if(playerId == 1)
			{
				return TransformPixelRect(viewportRects[0]);
			}
			else if(playerId == 2)
			{
				return TransformPixelRect(verticalRects[0]);
			}
			else if(playerId == 3)
			{
				return TransformPixelRect(verticalRects[1]);
			}
			else
			{
				return TransformPixelRect(viewportRects[1]);
			}		
		}
		else
		{
			Rect[] splitVert = SplitVertical(new Rect(0,0,Screen.width,Screen.height));
			
			Rect[] viewportRects = SplitHorizontal(splitVert[0]);
			Rect[] horizontalRects = SplitHorizontal(splitVert[1]);
			
			if(playerId == 1)
			{
				return TransformPixelRect(viewportRects[0]);
			}
			else if(playerId == 2)
			{
				return TransformPixelRect(horizontalRects[0]);
			}
			else if(playerId == 3)
			{
				return TransformPixelRect(horizontalRects[1]);
			}
			else
			{
				return TransformPixelRect(viewportRects[1]);
			}		
		}
	}
	
	/// <summary>
	/// Turns pixels into 0–1 viewport units; on 1920x1080, (960, 540, 960, 540) becomes (0.5, 0.5,
	/// 0.5, 0.5).
	/// </summary>
	static Rect TransformPixelRect(Rect rect)
	{
		return new Rect(rect.x/Screen.width, rect.y/Screen.height, rect.width/Screen.width, rect.height/Screen.height);
	}
	
	/// <summary>
	/// Returns stacked halves when a side-by-side half would be at least 1.4 times taller than
	/// wide; otherwise it returns side-by-side halves.
	/// </summary>
	static Rect[] SplitRectangle(Rect rect)
	{
		var split1 = SplitHorizontal(rect);
		var split2 = SplitVertical(rect);
		var aspectratio = split2[0].height / split2[0].width;
		if (aspectratio >= 1.4f) {
			return split1;
		} else { // if under or equal to 16:10 aspect ratio
			return split2;
		}
	}
	
	/// <summary>
	/// Measures the left half: 1920x1080 gives 960x1080, a ratio of 1.125, so the split is side by
	/// side. 1024x768 gives 512x768, a ratio of 1.5, so the players are stacked. In effect, screens
	/// up to about 1.43 times wider than tall are stacked.
	/// </summary>
	static SplitscreenMode GetSplitMode(Rect rect)
	{
		var split = SplitVertical(rect);
		var aspectratio = split[0].height / split[0].width;
		if (aspectratio >= 1.4f) {
			return SplitscreenMode.ForceHorizontal;
		} else { 
			return SplitscreenMode.ForceVertical;
		}
	}

	/// <summary>
	/// Left and right halves at full height.
	/// </summary>
	static Rect[] SplitVertical(Rect rect)
	{
		Rect[] viewportRects = new Rect[2];
		
		viewportRects[0] = new Rect(rect.x, rect.y, rect.width*0.5f, rect.height);
		viewportRects[1] = new Rect(rect.x+rect.width*0.5f, rect.y, rect.width*0.5f, rect.height);
	
		return viewportRects;
	}

	/// <summary>
	/// Index 0 is the upper half (higher y, since viewport y grows upward) and index 1 the lower
	/// half, each at full width.
	/// </summary>
	static Rect[] SplitHorizontal(Rect rect)
	{
		Rect[] viewportRects = new Rect[2];
		
		viewportRects[0] = new Rect(rect.x, rect.y+rect.height*0.5f, rect.width, rect.height*0.5f);
		viewportRects[1] = new Rect(rect.x, rect.y, rect.width, rect.height*0.5f);
	
		return viewportRects;
	}
}
