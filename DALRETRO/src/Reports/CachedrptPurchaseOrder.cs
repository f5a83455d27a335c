/*
 * Lets the Crystal Reports caching layer build and cache rptPurchaseOrder. The class reports
 * itself as cacheable, does not share database logon information, and uses the library's default
 * cache timeout. CreateReport returns a new rptPurchaseOrder tied to this component's Site. The
 * three property setters discard whatever is assigned, so the getters always return these fixed
 * values.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using CrystalDecisions.ReportSource;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;

namespace DALRETRO.Reports
{
  [ToolboxBitmap(typeof(ExportOptions), "report.bmp")]
  public class CachedrptPurchaseOrder : Component, ICachedReport
  {
    public CachedrptPurchaseOrder()
    {
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual bool IsCacheable
    {
      get
      {
        return true;
      }
      set
      {
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual bool ShareDBLogonInfo
    {
      get
      {
        return false;
      }
      set
      {
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual TimeSpan CacheTimeOut
    {
      get
      {
        return CachedReportConstants.DEFAULT_TIMEOUT;
      }
      set
      {
      }
    }

    public virtual ReportDocument CreateReport()
    {
      // A new report object is built on every call and given this component's Site.
      rptPurchaseOrder rpt = new rptPurchaseOrder();
      rpt.Site = this.Site;
      return rpt;
    }

    public virtual string GetCustomizedCacheKey(RequestContext request)
    {
      // No request-specific key is built, so null is returned for every request.
      string key = null;
      return key;
    }
  }
}
