/*
 * Opens the product-document report as a non-modal window owned by the given window, passes it the
 * document to show, and then calls Metrics.Inc with the "dalretro_show_pd" key.
 */
using DALRETRO.AppServices;
using DALRETRO.Domain.Models.Documents;
using System;
using System.Windows;

namespace DALRETRO.ProductDocuments.Report
{
  public static class PDRStarter
  {
    public static void OpenPDR(Window owner, DocHeader docHeader, 
                                    Guid documentID, 
                                          string documentName, 
                                                  DateTime date, 
                                                        string documentNumber)
    {
      var w = new PDRWindow() { Owner = owner };
      w.Show();
      // ShowData runs after Show, so the window is already on screen while the report rows are
      // loaded into it.
      w.ShowData(docHeader, documentID, documentName, date, documentNumber);
      Metrics.Inc("dalretro_show_pd");
    }
  }
}
