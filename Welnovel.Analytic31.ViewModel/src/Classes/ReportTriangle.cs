/*
 * Wraps a Triangle for a report. It builds a plot of the triangle's masses and abundances, wraps
 * its best candidate, and builds a probability-ordered list of candidate NIST components filtered
 * by MSDReportSettings, either by a minimum probability or by a maximum count. Mass/abundance
 * pairs are built lazily into PointMass objects, a plain pair type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnovel.A4MSD.SearchResult.Common;
using Welnovel.Analytic31.NIST.Classes;
using Welnovel.Analytic31.UserControls.Classes;


namespace Welnovel.Analytic31.ViewModel.Classes
{
    public class ReportTriangle
    {
        private readonly Triangle _triangle;
        private PointMass[] _pointMasses;

        public ReportTriangle( Triangle triangle, MSDReportSettings reportSettings, NISTDataBase nistDataBase, float startMass, float endMass )
        {
            _triangle = triangle;

            TriangleSpectr = new RenderPointsPlot( SpectrResultInfo.GetText( _triangle.Info ),
                                                   _triangle.Masses,
                                                   _triangle.Abound, null, startMass, endMass );

            // Candidate stays null when the triangle has none.
            NISTComponent candidate = _triangle.Candidate;
            if ( candidate != null )
            {
                Candidate = new ReportNISTComponent( candidate, nistDataBase, startMass, endMass );
            }

            List<NISTComponent> components = triangle.Components;

            // When the triangle's Components is null, Components stays null even if a Candidate
            // exists.
            if ( components != null )
            {
                List<ReportNISTComponent> reportNISTComponents = new List<ReportNISTComponent>();
                // The best candidate goes in first, skipping the probability filter; it counts
                // toward the maximum and its ID blocks a second copy.
                if ( Candidate != null )
                {
                    reportNISTComponents.Add( Candidate );
                }

                MSDReportSettingsType settingsType = reportSettings.Type;
                int maxCandidates = reportSettings.MaxCandidates;
                double minProbability = reportSettings.MinProbability;

                foreach ( NISTComponent nistComponent in components )
                {
                    if ( settingsType == MSDReportSettingsType.MinProbability && nistComponent.Probability < minProbability )
                    {
                        continue;
                    }
                    // Добавляем кандидата, если его ещё нет в списке
                    if ( !reportNISTComponents.Any( a => a.ID == nistComponent.ID ) )
                    {
                        reportNISTComponents.Add( new ReportNISTComponent( nistComponent, nistDataBase, startMass, endMass ) );
                    }

                    // The count is checked after adding. With MaxCandidates 3 and a candidate
                    // present, two more distinct components are added, the count reaches 3, and
                    // the loop stops.
                    if ( settingsType == MSDReportSettingsType.MaxCandidates && reportNISTComponents.Count >= maxCandidates )
                    {
                        break;
                    }
                }

                // The list is re-sorted by probability, highest first, so the best candidate is
                // not necessarily first.
                Components = reportNISTComponents.OrderByDescending( a => a.Probability ).ToArray();
            }
        }

        public RenderPointsPlot TriangleSpectr { get; private set; }

        // Свойства обёртки

        public double ReperTime => _triangle.ReperTime;

        public object GraphObject => _triangle.GraphObject;

        public SpectrResultInfo Info => _triangle.Info;

        public uint[] Masses => _triangle.Masses;

        public uint[] Abound => _triangle.Abound;

        /// <summary>
        /// Built on first read and cached for later reads.
        /// </summary>
        public PointMass[] PointMasses => _pointMasses ?? ( _pointMasses = CreatePointMasses() );

        private PointMass[] CreatePointMasses()
        {
            // The shorter array sets the count, and unmatched trailing entries are dropped: 5
            // masses and 4 abundances give 4 points.
            int count = Math.Min( Masses.Length, Abound.Length );
            PointMass[] pointMasses = new PointMass[count];
            for ( int i = 0; i < count; i++ )
            {
                var pointMass = new PointMass();
                pointMass.Mass = Masses[i];
                pointMass.Abound = Abound[i];
                pointMasses[i] = pointMass;
            }
            return pointMasses;
        }


        /// <summary> Лучший кандидат. Может содержать NULL </summary>
        public ReportNISTComponent Candidate { get; private set; }

        /// <summary> Все кандидаты. Может содержать NULL </summary>
        public ReportNISTComponent[] Components { get; private set; }
    }

    public class PointMass
    {
        public double Mass { get; set; }

        public double Abound { get; set; }
    }
}
