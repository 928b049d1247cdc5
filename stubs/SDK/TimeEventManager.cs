// Stand-in for the game's timed-event server client (TimeEventManager) and its payload (DataServerEvent).
// Events come from StubData/events.json, each with an id, a date window and rewards. CheckEvent
// raises OnHasEvent on the next frame once for every event open now (DateTime.Now) that this
// player has not received yet, and records it as received in a file under
// Application.persistentDataPath.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityEngine;

public class DataServerEvent
{
    public class Reward
    {
        public int compIdx;
        public int compCnt;
    }

    public Reward[] compList;
}

public class TimeEventManager : SA.Common.Pattern.Singleton<TimeEventManager>
{
    public event Action<DataServerEvent> OnHasEvent;

    // One row of events.json.
    class TimedEvent
    {
        public string id;
        public string start;
        public string end;
        public DataServerEvent.Reward[] rewards;
    }

    public static string EventFilePath
    {
        get { return Path.Combine(AppContext.BaseDirectory, "StubData", "events.json"); }
    }

    public static string ReceivedFilePath
    {
        get { return Path.Combine(Application.persistentDataPath, "events_received.txt"); }
    }

    public void CheckEvent()
    {
        Debug.Log("[TimeEventManager] CheckEvent");
        StartCoroutine(Answer());
    }

    IEnumerator Answer()
    {
        yield return null;

        TimedEvent[] events = JsonSerializer.Deserialize<TimedEvent[]>(File.ReadAllText(EventFilePath),
            new JsonSerializerOptions { IncludeFields = true });
        List<string> received = File.Exists(ReceivedFilePath)
            ? new List<string>(File.ReadAllLines(ReceivedFilePath))
            : new List<string>();

        DateTime now = DateTime.Now;
        foreach (TimedEvent e in events)
        {
            if (received.Contains(e.id))
                continue;
            if (now < DateTime.Parse(e.start, CultureInfo.InvariantCulture) || now > DateTime.Parse(e.end, CultureInfo.InvariantCulture))
                continue;

            File.AppendAllLines(ReceivedFilePath, new[] { e.id });
            Debug.Log("[TimeEventManager] Event " + e.id);
            if (OnHasEvent != null)
                OnHasEvent(new DataServerEvent { compList = e.rewards });
        }
    }
}
