namespace Lornetec.CompareRunner.PDFCompare
{
    /// <summary>
    /// Does the work of one request type; RunnersSet hands each request to the registered handler.
    /// </summary>
    public interface IRequestHandler<TRequest, TResponse>
    {
        TResponse Handle(TRequest request);
    }
}
