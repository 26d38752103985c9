/*
 * A toggle menu that slides two side panels in and out using TweenPosition components tagged
 * "Show" and "Hide" under each panel. Start picks up these tweens, disables them and hides both
 * panels. Show plays the show tweens right away, and Hide waits for the left hide tween's duration
 * before hiding both panels. Toggles are ignored while a hide is still running.
 */
using UnityEngine;
using System.Collections;

public class WorldMapSceneMenuWidget : MonoBehaviour 
{
  public GameObject openMenu;
  public GameObject leftMenu;
  public GameObject rightMenu;
  public UILabel labelButton;
  
  private TweenPosition mShowLeftMenu;
  private TweenPosition mHideLeftMenu;
  private TweenPosition mShowRightMenu;
  private TweenPosition mHideRightMenu;
  /// <summary>
  /// True while the panels are meant to be shown; SetActive reads it to decide whether reactivation
  /// brings them back.
  /// </summary>
  private bool mShow;
  /// <summary>
  /// Set only during Hide_Internal; Show and Hide both return early while it is true.
  /// </summary>
  private bool mSwitching;
  
  public void SetActive(bool active)
  {
    if (openMenu)
    {
      openMenu.SetActive(active);
    }
    
    // Deactivating always hides both panels; activating restores them only when the menu was open.
    if (!active || (active && mShow))
    {
      if (leftMenu)
      {
        leftMenu.SetActive(active);
      }
      if (rightMenu)
      {
        rightMenu.SetActive(active);
      }
    }
  }

  private void Start()
  {
    if (leftMenu)
    {
      var positions = leftMenu.GetComponentsInChildren<TweenPosition>(true);
      foreach (var p in positions)
      {
        if (p.tag == "Show")
        {
          mShowLeftMenu = p;
        }
        else if (p.tag == "Hide")
        {
          mHideLeftMenu = p;
        }
        // Disabled so no tween plays until Show or Hide enables and resets one.
        p.enabled = false;
      }
      leftMenu.SetActive(false);
    }

    if (rightMenu)
    {
      var positions = rightMenu.GetComponentsInChildren<TweenPosition>(true);
      foreach (var p in positions)
      {
        if (p.tag == "Show")
        {
          mShowRightMenu = p;
        }
        else if (p.tag == "Hide")
        {
          mHideRightMenu = p;
        }
        p.enabled = false;
      }
      rightMenu.SetActive(false);
    }
  }

  public void Toggle()
  {
    if (mShow)
    {
      Hide();
    }
    else
    {
      Show();
    }
  }

  private void Show()
  {
    if (mSwitching) { return; }
    labelButton.text = Localizer.LT("code.worldmapscenemenuwidget.cs.1");
    mShow = true;
    leftMenu.SetActive(true);
    rightMenu.SetActive(true);
    mShowLeftMenu.enabled = true;
    mShowLeftMenu.Reset();
    mShowRightMenu.enabled = true;
    mShowRightMenu.Reset();
  }

  private void Hide()
  {
    if (mSwitching) { return; }
    labelButton.text = Localizer.LT("code.worldmapscenemenuwidget.cs.2");
    mShow = false;
    StartCoroutine(Hide_Internal());
  }

  private IEnumerator Hide_Internal()
  {
    mSwitching = true;
    mHideLeftMenu.enabled = true;
    mHideLeftMenu.Reset();
    mHideRightMenu.enabled = true;
    mHideRightMenu.Reset();
    // Only the left tween's duration is awaited, and both panels are deactivated together once it
    // ends.
    yield return new WaitForSeconds(mHideLeftMenu.duration);
    leftMenu.SetActive(false);
    rightMenu.SetActive(false);
    mSwitching = false;
  }
}
