namespace Rewired {

    /// <summary>
    /// Represents a Flight Pedals Controller Layout Template
    /// </summary>
    public interface IFlightPedalsTemplate : IControllerTemplate {
        /// <summary>
        /// Each pedal and the slide are exposed as a single template axis.
        /// </summary>
        IControllerTemplateAxis leftPedal { get; }
        IControllerTemplateAxis rightPedal { get; }
        IControllerTemplateAxis slide { get; }
    }
}
