// Small read-only records handed to DiagnosticLogHelper as the details of a log entry; the log
// turns each into JSON by its property names.

// A failure message.
internal sealed record FailureResult<T0>(T0 Message);

// A captured failure (usually DiagnosticLogHelper.CaptureFailure's result).
internal sealed record FailureResult2<T0>(T0 Error);

// One value reported as the outcome of an operation.
internal sealed record SharedValue<T0>(T0 Value);

// A status with its failure.
internal sealed record StatusResult<T0, T1>(T0 Status, T1 Failure);

// A name with a count.
internal sealed record LabeledStatus<T0, T1>(T0 Name, T1 Count);

// A publisher report with the person it belongs to.
internal sealed record ReportPersonPair<T0, T1>(T0 PublisherReport, T1 Person);

// The save delay and whether a save was already pending.
internal sealed record RetryDelay<T0, T1>(T0 DelaySeconds, T1 AlreadyPending);

// Whether a change source is still open, with the sharing status.
internal sealed record DeferredSourceStatus<T0, T1>(T0 HasOpenSources, T1 SharingStatus);

// Whether a record was created and whether it replaced another.
internal sealed record SharingAppPair<T0, T1>(T0 Created, T1 Replaced);

// A report key with the person it belongs to.
internal sealed record PersonDecision<T0, T1>(T0 Key, T1 PersonID);

// A data type with the failure met while reading it.
internal sealed record TypeFailurePair<T0, T1>(T0 DataType, T1 Error);

// A data type, a record id and the failure met while reading it.
internal sealed record TypedFailure<T0, T1, T2>(T0 DataType, T1 Id, T2 Error);

// How an operation on a data type ended: its type, a message and the failure.
internal sealed record OperationOutcome<T0, T1, T2>(T0 DataType, T1 Message, T2 Error);

// Why a record of a data type was passed over: its type, id, date and the reason.
internal sealed record ReasonRecord<T0, T1, T2, T3>(T0 DataType, T1 Id, T2 Date, T3 Reason);

// A record of a data type that failed: its type, id, a message and the failure.
internal sealed record FailureRecord<T0, T1, T2, T3>(T0 DataType, T1 Id, T2 Message, T3 Error);

// A changed person record: what it is, its id, the person and the date.
internal sealed record PersonChangeRecord<T0, T1, T2, T3>(T0 Kind, T1 Id, T2 PersonID, T3 Date);

// A duplicate's key, the kept and the incoming record, and whether the incoming one replaces it.
internal sealed record ReplaceDecision<T0, T1, T2, T3>(T0 Key, T1 Existing, T2 Incoming, T3 Replace);

// A discarded record's key, the reason, the record and the one kept under that key.
internal sealed record DiscardResult<T0, T1, T2, T3>(T0 Key, T1 Reason, T2 Discarded, T3 Kept);
