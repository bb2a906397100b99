/*
 * An asset whose only data is the list of tasks.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
[CreateAssetMenu(fileName = "TaskData", menuName = "CharacterDataObjs/New TaskData", order = 5)]
public class TaskData : ScriptableObject
{
    public List<Task> taskDataList;
}
