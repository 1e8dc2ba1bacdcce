namespace Welnovel.Globals.GlobalCollection.GlobalSyncReference {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="GlobalSyncReference.IGlobalSync", CallbackContract=typeof(IGlobalSyncCallback))]
    public interface IGlobalSync {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IGlobalSync/SubscribeGlobalCollection", ReplyAction="http://tempuri.org/IGlobalSync/SubscribeGlobalCollectionResponse")]
        void SubscribeGlobalCollection(string collectionName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IGlobalSync/GetValue", ReplyAction="http://tempuri.org/IGlobalSync/GetValueResponse")]
        string GetValue(string collectionName, string index);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IGlobalSync/SetValue", ReplyAction="http://tempuri.org/IGlobalSync/SetValueResponse")]
        void SetValue(string collectionName, string index, string value);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface IGlobalSyncCallback {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IGlobalSync/ChangeCollection", ReplyAction="http://tempuri.org/IGlobalSync/ChangeCollectionResponse")]
        void ChangeCollection(string collectionName, string index, string newvalue);
    }
}
