/*
 * Shows queued status messages one at a time in a single label, typing them out character by
 * character in a colour chosen by message type. Messages go into a static queue, so they can be
 * queued before or without a panel. `FixedUpdate` starts a coroutine for the next message only
 * when none is showing. It queues the next news line when the queue has been idle for
 * `newsInterval` seconds. The coroutine clears the current message when done, which lets the next
 * one start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum StatusMessageType {
    NORMAL,
    WARNING,
    SUCCESS,
    ERROR
}

class StatusMessage {
    public string message;
    public float displayTime;
    public StatusMessageType type;

    public StatusMessage (string msg, float time, StatusMessageType type) {
        message = msg;
        displayTime = time;   
        this.type = type;
    }
}

public class StatusPanel : MonoBehaviour {
    /// <summary>
    /// The static instance is the most recently awakened panel. The queue is shared by every panel
    /// and outlives them.
    /// </summary>
    static StatusPanel instance;
    static Queue<StatusMessage> messageQueue = new Queue<StatusMessage>();
    public static bool newsEnabled = true;

    public Text statusLabel;
    public float charTime = 0.02f;
    public float messageTime = 1;
    public float newsInterval = 3;
    public List<string> news = new List<string>();
    public Color[] messageColors;

    StatusMessage currentMsg;
    bool open = true;
    /// <summary>
    /// Starts at -1 so the first news item shown is index 0. After the last item it wraps to 0.
    /// </summary>
    int lastNewsIndex = -1;
    float lastMessageEndTime;

    void Awake () {
        instance = this;
        statusLabel.text = string.Empty;
        statusLabel.color = messageColors[0];
        lastMessageEndTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Plays an animation only when the state actually changes.
    /// </summary>
    public static void Toggle (bool show) {
        if (instance.open != show) {
            instance.open = show;

            if (show) {
                instance.GetComponent<Animation>().Play("NewsPanelEnter");
            }
            else {
                instance.GetComponent<Animation>().Play("NewsPanelExit");
            }
        }
    }

    public static void ShowMessage (string msg, StatusMessageType t = StatusMessageType.NORMAL, float displayTime = 1f) {
        //this warning will come up all the time in the first room created in Lobby because the cooling center object is not active, messages will be lost
        if (!instance) {
            Debug.LogWarning("There's no StatusPanel instance");
        }

        messageQueue.Enqueue(new StatusMessage(msg, displayTime, t));
    }

    /// <summary>
    /// News goes through the same queue, so it is picked up on a later step like any other message.
    /// </summary>
    void FixedUpdate () {
        if (currentMsg == null) {
            if (messageQueue.Count > 0) {
                currentMsg = messageQueue.Dequeue();
                StartCoroutine(ShowMessage());
            }
            else {
                if (newsEnabled) {
                    if (Time.realtimeSinceStartup - lastMessageEndTime >= newsInterval) {
                        ++lastNewsIndex;
    
                        if (lastNewsIndex >= news.Count) {
                            lastNewsIndex = 0;
                        }
    
                        ShowMessage(news[lastNewsIndex], StatusMessageType.NORMAL, 2f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The label colour is read from `messageColors` at the message type's enum index.
    /// </summary>
    IEnumerator ShowMessage () {
        statusLabel.text = string.Empty;
        statusLabel.color = messageColors[(int)currentMsg.type];

        for (int i = 0; i < currentMsg.message.Length; ) {
            statusLabel.text += currentMsg.message[i];

            // if our time per character is lower than the frame length, we add all remaining characters on this frame
            if (Time.deltaTime >= charTime) {

                // The catch-up only happens when the display time is zero. For example, with
                // deltaTime 0.05 and charTime 0.02, `extraChars` is 2, so three characters are
                // added that frame. The `i += extraChars - 1` and the loop's `i++` then land past
                // them.
                if (currentMsg.displayTime == 0f) {
                    int extraChars = (int)(Time.deltaTime / charTime);
                    i++;

                    int remains = currentMsg.message.Length - i;
                    extraChars = extraChars > remains ? remains : extraChars;
                    statusLabel.text += currentMsg.message.Substring(i, extraChars);
                    i += (extraChars - 1);
                }
                yield return null;
            }
            else {
                // A frame shorter than `charTime` waits out the difference before the next
                // character.
                yield return new WaitForSeconds(charTime - Time.deltaTime);
            }

            i++;
        }

        if (currentMsg.displayTime > 0) {
            yield return new WaitForSeconds(currentMsg.displayTime);
        }

        // Clearing the current message frees `FixedUpdate` to take the next one, and the end time
        // restarts the news countdown.
        currentMsg = null;
        lastMessageEndTime = Time.realtimeSinceStartup;
    }
}
