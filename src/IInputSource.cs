/*
 * Input queried by axis or button name, so different input sources can be swapped in.
 */
using UnityEngine;

public interface IInputSource
{
	float GetAxis(string name);
	bool GetButtonUp(string name);
	bool GetButtonDown(string name);
	bool GetButton(string name);
}
