/*
 * Shows one caption message at a time. Show throws away any queued entry, destroys its caption and
 * queues the new message, so the queue holds at most one entry. Update runs each frame on a
 * GameObject that is created on first access. It spawns the caption prefab for the head entry
 * once, then counts down that caption's lifetime and dequeues the entry when the time runs out.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

public class NoticeCaptionManager : MonoBehaviour {
    static NoticeCaptionManager mInstance;
    Queue<Entry> mEntryList = new Queue<Entry>();

    public static NoticeCaptionManager Instance {
        get {
            // The first access builds a new GameObject with this component, so no instance has to
            // be placed in a scene beforehand.
            if (mInstance == null) {
                mInstance = new GameObject("NoticeCaptionManager").AddComponent<NoticeCaptionManager>();
            }
            return mInstance;
        }
    }

    public void Show(string msg, float duration) {
        // 메세지가 동일한 경우 무시한다.
        if (mEntryList.Count > 0) {
            // Only the head entry is compared, so repeating the message that is pending or on
            // screen is ignored and keeps its remaining time.
            Entry peekEntry = mEntryList.Peek();
            if (peekEntry != null && peekEntry.msg.CompareTo(msg) == 0) return;
        }

        // 대기큐 초기화
        Entry entry = new Entry();
        entry.msg = msg;
        entry.duration = duration;
        // Captions already spawned for the discarded entries are destroyed, so the new message
        // replaces an old one at once.
        foreach (Entry e in mEntryList) {
            if (e.caption != null)
                Destroy(e.caption.gameObject);
        }
        mEntryList.Clear();
        mEntryList.Enqueue(entry);
    }

    void Update() {
        if (mEntryList.Count == 0) return;

        Entry currEntry = mEntryList.Peek();

        // 표시되고 있다면 표시시간 경과
        if (currEntry.created == true) {
            currEntry.duration -= Time.deltaTime;
            if (currEntry.duration <= 0) {
                // Dequeuing drops the entry only; its caption object is not touched here.
                mEntryList.Dequeue();
            }

        }
        else { // 표시되지 않았다면 표시
            GameObject obj = ResourceManager.LoadByPath("Ui/_Prefab/NoticeCaption");
            NoticeCaption comp = obj.GetComponent<NoticeCaption> ();
            UIUtil.AttachToCamera(obj);
            comp.Show(currEntry.msg, currEntry.duration);
            currEntry.created = true;
            currEntry.caption = comp;
            // The countdown is reset to the caption's own TotalDuration, so the lifetime follows
            // the caption rather than the duration passed to Show.
            currEntry.duration = comp.TotalDuration;
        }
    }

    private class Entry {
        public string msg;
        public float duration;
        public bool created;
        public NoticeCaption caption;
    }
}
