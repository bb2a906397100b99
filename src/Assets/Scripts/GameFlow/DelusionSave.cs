using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

[System.Serializable]
internal class PlayerData
{
    public SaveSlot dataSaveSlot;

    public CharacterStats savedStats = ScriptableObject.CreateInstance<CharacterStats>();
    public InventoryData savedInventory = ScriptableObject.CreateInstance<InventoryData>();
}

// Reads back only the types a save file holds: the state dictionary (with its key comparer) of texts and numbers
// (CaptureState), and the saved states of the world's objects (each ISaveable's CaptureState). Any other type is refused.
internal class SaveFileBinder : SerializationBinder
{
    static readonly HashSet<System.Type> saveTypes = new HashSet<System.Type>
    {
        typeof(Dictionary<string, object>), typeof(KeyValuePair<string, object>), System.Type.GetType("System.Collections.Generic.GenericEqualityComparer`1[System.String]"),
        typeof(SaveData), typeof(RespawnTimer), typeof(LoreCompletion), typeof(TriggerByRestData), typeof(DoorsDelusionStats.IsLocked),
        typeof(List<ItemInstance>), typeof(ItemInstance), typeof(Item), typeof(StatModifier),
        typeof(ItemInstance.InstantUse), typeof(ItemInstance.BarterValue), typeof(ItemRarity), typeof(EquippedSlot), typeof(SkillType),
        typeof(ItemCategory), typeof(SubItemCategory), typeof(SellCategory), typeof(StatModifier.StatModType),
    };

    /// <summary>
    /// Resolves the name to a type and accepts it only if it is in saveTypes. Throwing ends the
    /// whole Deserialize call.
    /// </summary>
    public override System.Type BindToType(string assemblyName, string typeName)
    {
        System.Type type = System.Type.GetType(typeName + ", " + assemblyName);
        if (type != null && saveTypes.Contains(type)) return type;
        throw new SerializationException("A save file does not hold " + typeName);
    }
}

public class DelusionSave : MonoSingleton<DelusionSave>
{
    public SaveSlot saveSlot;
    public string saveGameName = "DreadDelusionSave";
    public string demoSaveGameName = "DreadDemoSave";

    public InitialFacts InitialFactsDB;

	private FactDB m_facts = new FactDB();
	public FactDB Facts
	{
		get
		{
			return m_facts;
		}
	}
    public SaveIcon saveIconScript;

    /// <summary>
    /// Facts start reset, and a later Load replaces them with the saved ones.
    /// </summary>
    private void Start()
	{
		Facts.ResetFacts();
    }

    public override void Init()
	{
		base.Init();
	}

	public override void OnDestroy()
	{
		
	}
    public event System.Action OnFactChange;
    public event System.Action OnLoad;
    public void TriggerFactEvent()
	{
        if (OnFactChange != null) OnFactChange();
    }

    public void ChangeSaveSlot(SaveSlot slot)
    {
        saveSlot = slot;
    }

    /// <summary>
    /// Picks the slot and starts the main scene. An existing file in the slot is not erased here.
    /// </summary>
    public void SaveSlotOne()
    {
        ChangeSaveSlot(SaveSlot.Save1);
        StartNewGame(saveSlot);
    }
    public void SaveSlotTwo()
    {
        ChangeSaveSlot(SaveSlot.Save2);
        StartNewGame(saveSlot);
    }

    public void SaveSlotThree()
    {
        ChangeSaveSlot(SaveSlot.Save3);
        StartNewGame(saveSlot);
    }

    // --- DEBUG SCENE ---
    public void DebugSlotOne()
    {
        ChangeSaveSlot(SaveSlot.Save1);
        StartDebugScene(saveSlot);
    }
    public void DebugSlotTwo()
    {
        ChangeSaveSlot(SaveSlot.Save2);
        StartDebugScene(saveSlot);
    }

    public void DebugSlotThree()
    {
        ChangeSaveSlot(SaveSlot.Save3);
        StartDebugScene(saveSlot);
    }

    private void StartNewGame(SaveSlot slot)
    {
        CheckFile(slot);

        MonoSingleton<DelusionManager>.Instance.StartGame(MonoSingleton<DelusionSceneControl>.Instance.mainPlayScene);
    }

    private void StartDebugScene(SaveSlot slot)
    {
        MonoSingleton<DelusionManager>.Instance.StartGame(MonoSingleton<DelusionSceneControl>.Instance.debugScene);
    }

    /// <summary>
    /// With the slot set to None, Save logs an error and Load returns without reading.
    /// </summary>
    public void ResetGameSave()
    {
        Debug.LogWarning("Resetting game data.");
        ChangeSaveSlot(SaveSlot.None);
    }
    public void DebugTestSave() => Save();

    public void Save()    // Basic function calls
    {
        if (MonoSingleton<DelusionManager>.Instance.ReturnSavingDisabled())
        {
            Debug.Log("[SAVING DISABLED] because of Start Game timer in DelusionManager.");
            return;
        }

        if (saveSlot == SaveSlot.None)
        {
            Debug.LogError("Trying to save but SaveSlot is NONE");
            return;
        }

        saveIconScript.DisplayIcon();

        // The existing file is read first and captured values overwrite its keys. Entries for
        // saveable objects not in the current scene therefore stay in the file.
        var state = LoadFile();
        CaptureState(state);
        SaveFile(state);
        MonoSingleton<DelusionNote>.Instance.ConsoleLine("Saving game.");
        Debug.LogWarning("GAME - SAVE.");
    }
    /// <summary>
    /// Settings are reloaded on every load, after the restore.
    /// </summary>
    public void Load()      // Basic function calls
    {
        if (saveSlot == SaveSlot.None)
        {
            Debug.LogWarning("Trying to load but SaveSlot is NONE");
            return;
        }
        RestoreState(LoadFile());

        // eh kinda gross?
        MonoSingleton<DelusionSettings>.Instance.LoadSettings();

        Debug.LogWarning("GAME - LOAD.");
    }
    private void SaveFile(object state)
    {
        string saveFile = GetPathFromSaveFile(saveSlot);
        // FileMode.Create replaces any earlier contents of the slot file.
        using (var stream = File.Open(saveFile, FileMode.Create))
        {
            Debug.Log("[Saving] to path:" + saveFile);
            var formatter = new BinaryFormatter();
            formatter.Serialize(stream, state);
        }
    }

    private Dictionary<string, object> LoadFile()
    {
        string saveFile = GetPathFromSaveFile(saveSlot);
        Debug.Log("[Loading] from path:" + saveFile);

        // With no file for the slot, saving starts from an empty state and loading restores
        // nothing.
        if (!File.Exists(saveFile))
        {
            return new Dictionary<string, object>();
        }
        using (var stream = File.Open(saveFile, FileMode.Open))
        {
            var formatter = new BinaryFormatter { Binder = new SaveFileBinder() };
            return (Dictionary<string, object>)formatter.Deserialize(stream);
        }
    }

    private void CaptureState(Dictionary<string, object> state)
    {
        state["inventoryAsJSON"] = JsonUtility.ToJson(MonoSingleton<DelusionInventory>.Instance.inventoryData);
        state["statsAsJSON"] = JsonUtility.ToJson(MonoSingleton<DelusionStats>.Instance.characterStats);
        state["tasksAsJSON"] = JsonUtility.ToJson(MonoSingleton<DelusionTasks>.Instance.playerTasks);
        state["FactsDB"] = JsonUtility.ToJson(Facts.GetFactsSaveData());

        SaveableObject[] array = FindObjectsOfType<SaveableObject>();
        foreach (SaveableObject saveableObject in array)
        {
            // When an object returns null, its key is not written, and any value already in the
            // file for it is kept.
            if (saveableObject.CaptureState() != null)
            {
                state[saveableObject.GetUniqueIdentifier()] = saveableObject.CaptureState();
            }
            else
            {
                Debug.Log("[Save] not saving object; save data is null.");
            }
        }
    }

    
	/// <summary>
	/// A missing key leaves that part of the live state untouched, so a file lacking "tasksAsJSON"
	/// keeps the current tasks.
	/// </summary>
	private void RestoreState(Dictionary<string, object> state)
	{
        var newState = state;

        if (state.ContainsKey("inventoryAsJSON"))
		{
            JsonUtility.FromJsonOverwrite((string)newState["inventoryAsJSON"], MonoSingleton<DelusionInventory>.Instance.inventoryData);
        }
        if (state.ContainsKey("statsAsJSON"))
        {
            JsonUtility.FromJsonOverwrite((string)newState["statsAsJSON"], MonoSingleton<DelusionStats>.Instance.characterStats);

            // Runs after stats are overwritten so equipment, item data and story modifiers follow
            // the restored stats.
            MonoSingleton<DelusionEquipment>.Instance.ReEquipAllItems();
            MonoSingleton<DelusionInventory>.Instance.RefreshAllItemsFromDatabase();
            MonoSingleton<DelusionStats>.Instance.RefreshStoryModifiers();
        }

        if (state.ContainsKey("tasksAsJSON"))
            JsonUtility.FromJsonOverwrite((string)newState["tasksAsJSON"], MonoSingleton<DelusionTasks>.Instance.playerTasks);

        // Facts are read into a fresh FactSaveData and then handed to the fact database.
        if (state.ContainsKey("FactsDB"))
		{
            Debug.LogWarning("LOADING FACTS");
            var tempSaveData = new FactSaveData();
            JsonUtility.FromJsonOverwrite((string)newState["FactsDB"], tempSaveData);
            Facts.LoadFacts(tempSaveData);
		}

        Debug.Log("[Loading data] - StartCoroutine(DelayedRestoreSaveable(state, restoreState));");
        StartCoroutine(DelayedRestoreSaveable(state, newState));

        // OnLoad fires before saveable objects are restored, because that restore waits a frame.
        if (OnLoad != null) OnLoad();
    }

    /// <summary>
    /// Waits one frame before searching, so objects present by then are included. Objects without
    /// an entry in the file are left as they are.
    /// </summary>
    private System.Collections.IEnumerator DelayedRestoreSaveable(Dictionary<string, object> state, Dictionary<string, object> restoreState)
    {
        yield return 0;

        SaveableObject[] array = FindObjectsOfType<SaveableObject>();

        foreach (SaveableObject saveableObject in array)
        {
            var uniqueID = saveableObject.GetUniqueIdentifier();

            if (state.ContainsKey(uniqueID))
            {
                saveableObject.RestoreState(restoreState[uniqueID]);
            }
        }
    }
    private PlayerData SaveActions(PlayerData data)
	{
		data.savedInventory = MonoSingleton<DelusionInventory>.Instance.inventoryData;
		return data;
	}

    private void LoadActions(PlayerData data)
	{
		MonoSingleton<DelusionInventory>.Instance.inventoryData = data.savedInventory;
	}

    private string GetSaveName()
	{
        if (MonoSingleton<DelusionManager>.Instance.demoMode) return demoSaveGameName;
        else return saveGameName;
    }

    /// <summary>
    /// For example, Save2 outside demo mode gives persistentDataPath/DreadDelusionSaveSlot2.hell,
    /// and in demo mode DreadDemoSaveSlot2.hell. Demo and full saves never share a file.
    /// </summary>
    private string GetPathFromSaveFile(SaveSlot slot)
    {
        switch (slot)
        {
            case SaveSlot.Save1:
                return Path.Combine(Application.persistentDataPath, GetSaveName() + "Slot1.hell");
            case SaveSlot.Save2:
                return Path.Combine(Application.persistentDataPath, GetSaveName() + "Slot2.hell");
            case SaveSlot.Save3:
                return Path.Combine(Application.persistentDataPath, GetSaveName() + "Slot3.hell");
            case SaveSlot.None:
            default:
                Debug.LogError("Trying to generate save name but slot is NONE.");
                return Path.Combine(Application.persistentDataPath, GetSaveName() + "SlotNone.hell");
        }
    }

    /// <summary>
    /// Only acts in demo mode, where paths use the demo name, so full-game saves are not touched.
    /// </summary>
    public void DeleteAllDemoSaves()
	{
        if (!MonoSingleton<DelusionManager>.Instance.demoMode) return;

        if (File.Exists(GetPathFromSaveFile(SaveSlot.Save1)))
            File.Delete(GetPathFromSaveFile(SaveSlot.Save1));

        if (File.Exists(GetPathFromSaveFile(SaveSlot.Save2)))
            File.Delete(GetPathFromSaveFile(SaveSlot.Save2));

        if (File.Exists(GetPathFromSaveFile(SaveSlot.Save3)))
            File.Delete(GetPathFromSaveFile(SaveSlot.Save3));
    }


    public bool CheckFile(SaveSlot slot)
    {
        if (File.Exists(GetPathFromSaveFile(slot))) return true;
        else return false;
    }

    /// <summary>
    /// Reads the slot into a throwaway CharacterStats without touching live state. Returns its
    /// totalDelusions, or 0 when the slot has no file.
    /// </summary>
    public int CheckComplete(SaveSlot slot)
    {
        var saveFile = GetPathFromSaveFile(slot);

        if (File.Exists(saveFile)) 
        {
            var state = new Dictionary<string, object>();
            var characterStats = ScriptableObject.CreateInstance<CharacterStats>();

            using (var stream = File.Open(saveFile, FileMode.Open))
            {
                var formatter = new BinaryFormatter { Binder = new SaveFileBinder() };
                state = (Dictionary<string, object>)formatter.Deserialize(stream);
            }

            JsonUtility.FromJsonOverwrite((string)state["statsAsJSON"], characterStats);
            return characterStats.totalDelusions;
        }
        return 0;
    }

    public void EraseData(SaveSlot eraseSlot)
    {
        if (File.Exists(GetPathFromSaveFile(eraseSlot)))
            File.Delete(GetPathFromSaveFile(eraseSlot));
    }

    private void GatherComponentIdentifiers()
	{
		// Traverse through all scripts derived from MonoBehaviour to
		// query for ComponentIdentifier attributes. This sets up our
		// "whitelist" of the components the Cache system is aware of, so
		// we don't have to continuously use reflection everytime Scene
		// is loaded.
		foreach (System.Reflection.Assembly assembly in System.AppDomain.CurrentDomain.GetAssemblies())
		{
			foreach (System.Type type in assembly.GetTypes().Where(a => typeof(MonoBehaviour).IsAssignableFrom(a)))
			{
				object[] attrs = type.GetCustomAttributes(typeof(ComponentIdentifierAttribute), false);
				if (attrs.Length > 0)
				{
					ComponentIdentifierAttribute identifier = attrs.First() as ComponentIdentifierAttribute;
					if (!ComponentCache.Registrations.ContainsKey(identifier.Name))
					{
						// Name = Type
						ComponentCache.Registrations.Add(identifier.Name, type);
					}
				}
			}
		}
	}
	
}
