namespace Welnovel.Globals.Executor.SystemRunerReference {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="SystemRunerReference.ISystemRunner", CallbackContract=typeof(ISystemRunnerCallback))]
    public interface ISystemRunner {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISystemRunner/RunProcess", ReplyAction="http://tempuri.org/ISystemRunner/RunProcessResponse")]
        void RunProcess(string file, string args, int waitForExitTimeout);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISystemRunner/RunProcessAsync", ReplyAction="http://tempuri.org/ISystemRunner/RunProcessAsyncResponse")]
        int RunProcessAsync(string file, string args);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISystemRunner/KillProcessByName", ReplyAction="http://tempuri.org/ISystemRunner/KillProcessByNameResponse")]
        void KillProcessByName(string processName);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISystemRunner/KillProcessById", ReplyAction="http://tempuri.org/ISystemRunner/KillProcessByIdResponse")]
        void KillProcessById(int processId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISystemRunner/SetRegistryValue", ReplyAction="http://tempuri.org/ISystemRunner/SetRegistryValueResponse")]
        void SetRegistryValue(string key, string valueName, string value);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public interface ISystemRunnerCallback {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ISystemRunner/Do", ReplyAction="http://tempuri.org/ISystemRunner/DoResponse")]
        void Do();
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class SystemRunnerClient : System.ServiceModel.DuplexClientBase<ISystemRunner>, ISystemRunner {
        
        public SystemRunnerClient(System.ServiceModel.InstanceContext callbackInstance) : 
                base(callbackInstance) {
        }
        
        public SystemRunnerClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName) : 
                base(callbackInstance, endpointConfigurationName) {
        }
        
        public SystemRunnerClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, string remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public SystemRunnerClient(System.ServiceModel.InstanceContext callbackInstance, string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, endpointConfigurationName, remoteAddress) {
        }
        
        public SystemRunnerClient(System.ServiceModel.InstanceContext callbackInstance, System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(callbackInstance, binding, remoteAddress) {
        }
        
        public void RunProcess(string file, string args, int waitForExitTimeout) {
            base.Channel.RunProcess(file, args, waitForExitTimeout);
        }
        
        public int RunProcessAsync(string file, string args) {
            return base.Channel.RunProcessAsync(file, args);
        }
        
        public void KillProcessByName(string processName) {
            base.Channel.KillProcessByName(processName);
        }
        
        public void KillProcessById(int processId) {
            base.Channel.KillProcessById(processId);
        }
        
        public void SetRegistryValue(string key, string valueName, string value) {
            base.Channel.SetRegistryValue(key, valueName, value);
        }
    }
}
