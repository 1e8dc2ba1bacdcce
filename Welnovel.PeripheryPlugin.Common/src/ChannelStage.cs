/*
 * Lists channel stages; Null through FatalError take 0 to 10 in declaration order, so reordering
 * them changes their numeric values.
 */
namespace Welnovel.PeripheryPlugin.Common
{  
    public enum ChannelStage
    {
        Null,                   
        Preparation,            
        Waiting,                
        Firing,                 
        Ready,                  
        BlowingPreparation,     
        Blowing,               
        Economy,                
        Cooling,                
        Analysis,               
        FatalError,             
        Stoped = 76,
        UnknownNull =123456     
    }   
}
