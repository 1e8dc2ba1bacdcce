/*
 * Pairs an MSD channel with a mass value; a plain holder without behaviour.
 */
using System;
using Welnovel.A4MSD.ChannelBuilder.BuilderClasses;

namespace Welnovel.Analytic31.SequenceReview
{
    public class MsdChannelWrapper
    {
        public MSDChannel MsdChannel { get; set; }
        public Double Mass { get; set; }
    }
}
