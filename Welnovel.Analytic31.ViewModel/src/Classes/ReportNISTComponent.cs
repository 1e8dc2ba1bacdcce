/*
 * Wraps a NISTComponent for a report. It passes through the component's ID, library, name,
 * probability and similarity numbers. At construction it builds a spectrum plot from the component
 * and a mass range. Advanced info is fetched from the NIST database only on first access.
 */
using System;
using Welnovel.A4MSD.SearchResult.Common;
using Welnovel.Analytic31.CommonClasses;
using Welnovel.Analytic31.NIST.Classes;
using Welnovel.Analytic31.UserControls.Classes;

namespace Welnovel.Analytic31.ViewModel.Classes
{
    public class ReportNISTComponent
    {
        private readonly NISTComponent _nistComponent;
        private NISTDataBase _nistDataBase;

        public ReportNISTComponent(NISTComponent component, NISTDataBase nistDataBase, float startMass, float endMass)
        {
            _nistComponent = component;
            _nistDataBase = nistDataBase;

            // The title is the component's name; the two null arguments are where ReportTriangle
            // passes masses and abundances, and here the component is passed instead.
            Spectr = new RenderPointsPlot(
                      _nistComponent.Name.Name,
                      null, null,
                      _nistComponent, startMass, endMass);
        }

        public RenderPointsPlot Spectr { get; private set; }

        // Свойства обёртки
        
        public int ID => _nistComponent.ID;

        public string Library => _nistComponent.Library;

        public NISTName Name => _nistComponent.Name;

        public double Probability => _nistComponent.Probability;

        private bool _isAdvancedInfo;
        public int RevSimNum => _nistComponent.RevSimNum;
        public int SimNum => _nistComponent.SimNum;

        private NISTAdvancedInfo _advancedInfo;
        public NISTAdvancedInfo AdvancedInfo
        {
            get
            {
                if (_isAdvancedInfo == false)
                {
                    try
                    {
                        // The flag is set before the lookup, so a failed lookup is not retried:
                        // later reads return the cached null.
                        _isAdvancedInfo = true;
                        _advancedInfo = _nistDataBase.GetAdvancedInfo(_nistComponent);
                    }
                    catch (Exception)
                    {
                        _advancedInfo = null;
                    }
                }
                return _advancedInfo;
            }
        }
    }
}
