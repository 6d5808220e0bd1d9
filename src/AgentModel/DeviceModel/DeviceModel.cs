/*
 * Namespace of the device model. Nothing in it is used yet; it exists so that files importing it
 * compile.
 */
namespace AgentModel.DeviceModel;
