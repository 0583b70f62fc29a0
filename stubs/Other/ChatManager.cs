// Stand-in for the HUD chat example's ChatManager (ChatManager): keeps the chat participants.
using System.Collections.Generic;
using UnityEngine;

public class ChatManager : MonoBehaviour
{
    public static ChatManager instance;
    public List<MonoBehaviour> participants = new List<MonoBehaviour>();

    void Awake() { instance = this; }

    void OnDestroy() { if (instance == this) instance = null; }

    public void AddParticipant(MonoBehaviour participant)
    {
        if (!participants.Contains(participant)) participants.Add(participant);
    }
}
