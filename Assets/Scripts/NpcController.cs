/*
 * Spawns the NPCs of the main scene under a child "NPC" object. It gathers NpcConfig entries for
 * every unlocked building and, when a garrison exists, the garrison NPCs, then loads each model
 * asynchronously and attaches an NpcAnimSprite. The list is rebuilt on Awake and whenever the
 * message queue reports a building upgrade. The npcs dictionary, keyed by config id, lets repeated
 * refreshes load only NPCs not yet present.
 */
using UnityEngine;
using System.Collections.Generic;
using YoukiaCore;
using YoukiaUnity.App;
using YoukiaUnity.Resource;
using FrameWork;

public class NpcController: MonoBehaviour
{
    GameObject npcRoot;
    void Awake()
    {
        npcRoot = new GameObject("NPC");
        npcRoot.transform.SetParent(transform, false);
        // Removed again in OnDestroy through Destroy.
        YKApplication.Instance.GlobalEvent.AddEvent(MSGQueueState.QueueChange, RefreshNPCEvent);
        RefreshNPC();
    }

    void RefreshNPCEvent(params object[] args)
    {
        // The first argument is the queue type; only building upgrades trigger a refresh.
        MSGQueueType type = (MSGQueueType)args[0];
        if (type == MSGQueueType.BuildingUpgrade)
        {
            RefreshNPC();
        }
    }
    void RefreshNPC()
    {
        List<NpcConfig> npcsConfig = FiltrateNeedShowNPC();//当前需要显示的npc配置
        for (int i = 0; i < npcsConfig.Count; i++)
        {
            LoadNPC(npcsConfig[i]);
        }
    }
     /// <summary>
     /// Holds only NPCs whose load has finished; ids still loading are absent.
     /// </summary>
     Dictionary<int, NpcAnimSprite> npcs = new Dictionary<int, NpcAnimSprite>();
     /// <summary>
     /// 筛选所有需要显示的NPC
     /// </summary>
    List<NpcConfig> FiltrateNeedShowNPC()
    {
        List<NpcConfig> npcsConfig =new List<NpcConfig>();
        // Goes through every BuildingSID value; missing or locked buildings add nothing.
        foreach (int id in System.Enum.GetValues(typeof(BuildingSID)))
        { 
            BuildingItemData bu= BuildingManager.Inst.GetMatchBuildingModel(id);
            if (bu!=null&& bu.IsUnLock())
            {
                long[] ids= bu.GetNPCID();
                for (int i = 0; i < ids.Length; i++)
                {
                    NpcConfig c = ConfigManager.Instance.GetConfigFromDic<NpcConfig>(ids[i]);
                    npcsConfig.Add(c);
                }
            }
        }
        if (FormationManager.Instance.IsHasGarrison())
        {
            string ids = GameUtils.GetGlobalDef(GlobalDef.GarrisonNPCID);
            // The global def holds '+'-separated ids, e.g. "101+102" yields two configs.
            string[] _ids = ids.Split('+');
            for (int i = 0; i < _ids.Length; i++)
            {
                NpcConfig c = ConfigManager.Instance.GetConfigFromDic<NpcConfig>(long.Parse(_ids[i]));
                npcsConfig.Add(c);
            }
        }
        return npcsConfig;
    }
   
    void LoadNPC(NpcConfig conf)
    {        
        // NPCs already spawned are skipped, so refreshing again does not duplicate them.
        if (npcs.ContainsKey((int)conf.id))
        {
            return;
        }

        YKApplication.Instance.GetManager<ResourcesManager>().LoadObject("Role/Panoramic_npc/" + conf.models, (obj) =>
         {
             if (obj == null) return;
             // The dictionary is filled only on completion, so two loads of one id can be in
             // flight. The later result is destroyed, as is any result arriving after this
             // controller was destroyed.
             if (this == null || npcs.ContainsKey((int)conf.id))
             {
                 Destroy((obj as FResourceRefKeeper).gameObject);
                 return;
             }

             FResourceRefKeeper kp = (FResourceRefKeeper)obj;
             // The spawned object is named after its config id.
             kp.gameObject.name = ((int)conf.id).ToString();
             kp.transform.SetParent(npcRoot.transform);
             kp.transform.SetLayer(npcRoot.layer,int.MinValue);
             NpcAnimSprite p = kp.gameObject.AddComponent<NpcAnimSprite>();
             p.Initialization(conf);
             npcs.Add((int)conf.id, p);
         });
    }    
    void OnDestroy()
    {
        Destroy();
    }
    void Destroy()
    {
        YKApplication.Instance.GlobalEvent.RemoveEvent(MSGQueueState.QueueChange,RefreshNPCEvent);
    }
}
