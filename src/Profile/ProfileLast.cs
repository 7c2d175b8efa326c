/*
 * Trims stored bars and rebuilds when a new request starts at a later bar.
 */
using System;
using System.Windows.Forms;
using PowerLanguage;
using System.Collections.Generic;
using System.Drawing.Text;

namespace ChartingPlugin.Profile
{
  internal class ProfileLast : Profile
  {
    public ProfileLast (DataRequest mRequest, ICollection<BarPriceLevels> bars, IProfileCtx mCtx)
      : base (mRequest, bars, mCtx, null)
    {}
    
    public override void Update (DataRequest request)
    {
      var old = m_request;
      m_request = request;
      // A start that moves back or stays put only replaces the request.
      if (old.FromBarNumber < m_request.FromBarNumber && m_bar_data.Count > 0)
      {
        // An index of -1 means every stored bar is before the new start, and 0 means none need
        // removing.
        int index = m_bar_data.FindIndex (bar_ => bar_.Index >= m_request.FromBarNumber);
        if (index < 0)
          m_bar_data.Clear ();
        else if (index > 0)
          m_bar_data.RemoveRange (0, index);
        Build (m_bar_data);
      }
    }
  }
}
