/*
 * Two serializable holders keep int-keyed strings, and the newer one also keeps nested drawing
 * strings. Each converts its whole object to and from one string through SerializeUtils. Reading
 * AsString saves the object, and setting it loads a copy and takes over its dictionaries. Failures
 * are traced and never thrown. The newer holder falls back to the older format when the loaded
 * object has the wrong type.
 */
namespace ChartingPlugin
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;

  using PowerLanguage;
  using SimplesNET;


  [Serializable]
  public sealed class SerializeSettingsHelper
  {
    public SerializeSettingsHelper(string _content)
    {
      this.Items = new Dictionary<int, string>();
      // If loading fails, the empty dictionary created above stays.
      this.AsString = _content;
    }

    internal Dictionary<int, string> Items { get; set; }

    public SerializeSettingsHelper()
    {
      this.Items = new Dictionary<int, string>();
    }

    internal string AsString
    {
      get
      {
        try
        {
          // A save failure is traced and yields an empty string instead of an exception.
          return SerializeUtils.Save(this);
        }
        catch (System.Exception ex)
        {
          Trace.TraceError(ex.ToString());
        }
        return string.Empty;
      }
      set
      {
        try
        {
          var sr = (SerializeSettingsHelper)SerializeUtils.Load(value);
          // Only Items is taken from the loaded copy.
          this.Items = sr.Items;
        }
        catch (Exception ex)
        {
          Trace.TraceError(ex.ToString());
        }
      }
    }
  }

  [Serializable]
  public sealed class SerializeSettingsHelperNew
  {
    public SerializeSettingsHelperNew(string _content)
    {
      this.Items = new Dictionary<int, string>();
      this.DrawingItems = new Dictionary<int, Dictionary<long, string>>();
      // The dictionaries must exist before loading, since a partial or failed load keeps them.
      this.AsString = _content;
    }

    internal Dictionary<int, string> Items { get; set; }

    internal Dictionary<int, Dictionary<long, string>> DrawingItems { get; set; }

    public SerializeSettingsHelperNew()
    {
      this.Items = new Dictionary<int, string>();
      this.DrawingItems = new Dictionary<int, Dictionary<long, string>>();
    }

    internal string AsString
    {
      get
      {
        try
        {
          return SerializeUtils.Save(this);
        }
        catch (System.Exception ex)
        {
          Trace.TraceError(ex.ToString());
        }
        return string.Empty;
      }
      set
      {
        try
        {
          var sr = (SerializeSettingsHelperNew)SerializeUtils.Load(value);
          this.Items = sr.Items;
          // Loaded data without drawing items keeps the empty dictionary instead of storing null.
          if (sr.DrawingItems != null)
            this.DrawingItems = sr.DrawingItems;
        }
        catch (InvalidCastException )
        {
          try
          {
            // The string loaded but as another type, so it is retried as the older
            // SerializeSettingsHelper. Only Items carries over, and DrawingItems keeps its current
            // contents.
            Trace.TraceInformation("ChartingPlugin.SerializeSettingsHelperNew. Old format settings.");
            var sr = (SerializeSettingsHelper)SerializeUtils.Load(value);
            // A null load leaves Items unchanged and is only traced.
            if (sr != null)
            {
              Trace.TraceInformation("ChartingPlugin Old format settings loaded success. Items = {0}", sr.Items.Count);
              this.Items = sr.Items;
            }
            else
            {
              Trace.TraceInformation("ChartingPlugin Old format settings loaded Fail.");
            }
          }
          catch (Exception ex)
          {
            Trace.TraceError("ChartingPlugin Old format settings loaded Fail: " + ex.ToString());
          }
        }
        catch (Exception ex)
        {
          // Any other load error is traced and leaves both dictionaries as they were.
          Trace.TraceError(ex.ToString());
        }
      }
    }
  }
}
