/*
 * Base for save data storage. Subclasses implement the five storage operations, while Init records
 * the title and subtitle that the read-only properties expose. SaveIcon reads m_saveIcon, which
 * only a subclass can set. Dispose and Update do nothing unless overridden.
 */
using System;

public abstract class SaveDataModuleSkeleton : IDisposable {
  protected string m_title;
  protected string m_subTitle;
  protected string m_saveIcon;

  public abstract bool Exists(string name);

  public abstract void Reserve(string name, ulong size, SaveDataConnector.ReserveDoneDelegate onReserve);

  public abstract void Load(string name, SaveDataConnector.LoadDoneDelegate onLoad);

  public abstract void Save(string name, byte[] data, SaveDataConnector.SaveDoneDelegate onSave);

  public abstract void Delete(string name, SaveDataConnector.DeleteDoneDelegate onDelete);

  public string Title {
    get { return m_title; }
  }

  public string SubTitle {
    get { return m_subTitle; }
  }

  public string SaveIcon {
    get { return m_saveIcon; }
  }

  public virtual void Init(string title, string subTitle) {
    m_title = title;
    m_subTitle = subTitle;
  }

  public virtual void Dispose() {
  }

  public virtual void Update() {
  }
}
