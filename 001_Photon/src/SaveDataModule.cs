/*
 * Stores save data as files under Unity's persistent data path, one file per save name. Load, Save
 * and Delete each run synchronously and turn any exception into a LoadError, SaveError or
 * DeleteError status with a logged message. Each then calls its callback with that status, if a
 * callback was given.
 */
using UnityEngine;
using System.IO;

public class SaveDataModule : SaveDataModuleSkeleton {
  string GetFullPath(string name) {
    // For example, the name "slot1" becomes the persistent data path followed by "/slot1".
    return Application.persistentDataPath + "/" + name;
  }

  public override bool Exists(string name) {
    return false;
  }

  public override void Reserve(string name, ulong size, SaveDataConnector.ReserveDoneDelegate onReserve) {

  }

  public override void Load(string name, SaveDataConnector.LoadDoneDelegate onLoad) {
    SaveDataStatusGDT status = SaveDataStatusGDT.OK;
    byte[] data = null;
    try {
      data = File.ReadAllBytes(GetFullPath(name));
    } catch (System.Exception x) {
      status = SaveDataStatusGDT.LoadError;
      Debug.LogError("Loaderror: " + x);
    }
    if (onLoad != null) {
      // After a failed read, data is still null, so onLoad receives LoadError together with null
      // data.
      onLoad(status, name, data);
    }
  }

  public override void Save(string name, byte[] data, SaveDataConnector.SaveDoneDelegate onSave) {
    SaveDataStatusGDT status = SaveDataStatusGDT.OK;
    try {
      File.WriteAllBytes(GetFullPath(name), data);
    } catch (System.Exception x) {
      status = SaveDataStatusGDT.SaveError;
      Debug.LogError("Save error: "+ x);
    }
    if (onSave != null) {
      onSave(status, name);
    }
  }


  public override void Delete(string name, SaveDataConnector.DeleteDoneDelegate onDelete) {
    SaveDataStatusGDT status = SaveDataStatusGDT.OK;
    try {
      // File.Delete does not throw for a file that does not exist, so deleting an absent save
      // still reports OK.
      File.Delete(GetFullPath(name));
    } catch (System.Exception x) {
      status = SaveDataStatusGDT.DeleteError;
      Debug.LogError("Delete error: " + x);
    }
    if (onDelete != null) {
      onDelete(status, name);
    }
  }
}
