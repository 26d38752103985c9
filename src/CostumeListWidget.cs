/*
 * Pages through costume types 0 to 4 and lets the player pick one and wear it. Wearing a costume
 * plays its change event: a voice, an NPC expression, and a speech line typed out one character
 * every 0.05 seconds. Init runs once on the first enable and hooks up the page callbacks. Moving a
 * page clears the selection, and Select decides whether the action button or a reason label is
 * shown. Change saves the costume, starts the typing coroutine with a fresh id, refreshes the
 * items and runs Select again on the same item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CostumeListWidget : PageControl
{
    private List<int> _costumeList = new List<int>();

    public GameObject ListItemPrefab;
    public GameObject ButtonAction;
    public GameObject ButtonNoAction;
    public UILabel LabelNoActionReason;
    public NpcPortraitWidget NpcPortrait;
    public ChangeEvent[] ChangeEvents;
    public UILabel LabelSpeech;
    public ParticleReset costumeChangeEffect;

    private CostumeListItemWidget _selectedItem;
    private int _changeId;
    private bool _init;

    /// <summary>
    /// Guarded by _init, so enabling again does not add the five list entries or another
    /// AudioSource a second time.
    /// </summary>
    private void Init()
    {
        if(_init == true)
        {
            return;
        }

        _init = true;

        OnMovePageCallback = OnMovePage;

        OnInvalidateCallback = (obj) => obj.GetComponent<CostumeListItemWidget>().Invalidate();

        for (int i = 0; i < 5; ++i)
        {
            _costumeList.Add(i);
        }

        RefreshPage(5, 5, true);
        // The inherited audio property returns this AudioSource when the change voices are played.
        gameObject.AddComponent<AudioSource>();
    }

    void OnEnable()
    {
        Init();
    }

    /// <summary>
    /// A null object, the costume already worn, or a locked costume each show ButtonNoAction with a
    /// reason. Only an unlocked item that is not being worn shows ButtonAction.
    /// </summary>
    void Select(GameObject obj)
    {
        _selectedItem = obj == null ? null : obj.GetComponent<CostumeListItemWidget>();
        bool needInfo = false;

        if(_selectedItem == null)
        {
            needInfo = true;
            LabelNoActionReason.text = Localizer.LT("code.costumelistwidget.cs.1");
        }
        else if(LocalSaveData.CostumeType == _selectedItem.Type)
        {
            needInfo = true;
            LabelNoActionReason.text = Localizer.LT("code.costumelistwidget.cs.2");
        }
        else if(Session.Instance.teamInfo.isUnlockCostume(_selectedItem.Type) == false)
        {
            needInfo = true;
            LabelNoActionReason.text = Localizer.LT("code.costumelistwidget.cs.3");
        }

        ButtonAction.SetActive(!needInfo);
        ButtonNoAction.SetActive(needInfo);
    }

    void Change()
    {
        LocalSaveData.CostumeType = _selectedItem.Type;
        // Incrementing _changeId stops any earlier typing coroutine at its next step, because its
        // loop runs only while its own id is still current.
        StartCoroutine(OnChangeCostume(++_changeId));

        InvalidatePage();
        Select(_selectedItem.gameObject);
    }

    IEnumerator OnChangeCostume(int changeId)
    {
        NpcPortrait.ChangeCostume(_selectedItem.Type);
        costumeChangeEffect.Reset();

        foreach(var e in ChangeEvents)
        {
            // Only the first event whose costumeId matches the new costume is played. The break
            // below skips the rest.
            if(e.costumeId == LocalSaveData.CostumeType)
            {
                audio.Stop();
                SoundPlayer.Instance.PlaySfx(e.voices, audio);
                NpcPortrait.ChangeExpression(e.expression.ToString(), false);

                LabelSpeech.text = string.Empty;
                string msg = StringResourceManager.localize(e.speechMsg);
                int curPos = 0;

                // Example: a 20-character message grows by one character per step and takes about
                // one second, unless another change raises _changeId first.
                while(curPos < msg.Length && _changeId == changeId)
                {
                    LabelSpeech.text += msg[curPos];
                    ++curPos;

                    yield return new WaitForSeconds(0.05f);
                }

                break;
            }
        }
    }
    
    /// <summary>
    /// itemIndex picks the costume type from _costumeList. Returns null if the prefab does not
    /// instantiate.
    /// </summary>
    protected override GameObject CreatePageItem(int listIndex, int itemIndex)
    {
        GameObject obj = Instantiate(ListItemPrefab) as GameObject;

        if(obj == null)
        {
            return null;
        }

        var item = obj.GetComponent<CostumeListItemWidget>();
        item.GetComponent<CostumeListItemWidget>().Set(_costumeList[itemIndex]);

        return obj;
    }

    void OnMovePage(int pageNo)
    {
        Select(null);
    }

    [Serializable]
    public class ChangeEvent
    {
        public int costumeId;
        public string speechMsg;
        public string[] voices;
        public Expression expression;
    }

    public enum Expression
    {
        Smile,      // 웃음
        Angry,      // 화남
        Awkward,    // 당황
        Normal,     // 보통
        Cry,        // 울음
        Serious,    // 진지
        Surprise    // 놀람
    }
}
