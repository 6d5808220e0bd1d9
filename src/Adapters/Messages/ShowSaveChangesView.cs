/*
 * Identifies a document by both its id and its URN, for a view that asks about saving its changes.
 */
using UniformResourceName;
using System;

namespace BrariTix.Infrastructure.Adapters.Messages
{
  internal class ShowSaveChangesView
  {
    public Guid DocumentId { get; }
    public Urn DocumentUrn { get; }

    public ShowSaveChangesView(Guid documentId, Urn documentUrn)
    {
      DocumentId = documentId;
      DocumentUrn = documentUrn;
    }
  }
}
