/*
 * Narrows the inherited DocumentNode to GroupDocumentNode with an as-cast, so the property is null
 * when the node is of another type.
 */
using System.Windows;
using Telranix.Core;
using Telranix.DesignSurface;
using Telranix.Documents;
using Telranix.Documents.Undo;
using Telranix.AldeTro.DesignSurface.Models;

namespace Telranix.AldeTro.DesignSurface.ViewModels
{
    public class GroupElement : ContainerElement
    {
        protected GroupDocumentNode DocumentNode
        {
            get { return base.DocumentNode as GroupDocumentNode; }
        }
    }
}
