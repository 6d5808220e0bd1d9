/*
 * Namespace of the message validators. Nothing in it is used yet; it exists so that files
 * importing it compile.
 */
namespace MessageBus.Validators;
