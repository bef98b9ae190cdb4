<?php
// Stand-in for the game's web server: runs the posted SQL on the posted database (DB), with the
// posted PARAMS[] bound to its ? placeholders in order, and answers a SELECT with its rows as a JSON
// array of objects. An SQL error answers HTTP 500.
mysqli_report(MYSQLI_REPORT_ERROR | MYSQLI_REPORT_STRICT);
try {
    $db = new mysqli('localhost', getenv('GAME_DB_USER') ?: 'game', getenv('GAME_DB_PASSWORD') ?: 'game', $_POST['DB']);
    $db->set_charset('utf8mb4');
    $statement = $db->prepare($_POST['SQL']);
    $statement->execute($_POST['PARAMS'] ?? null);
    $result = $statement->get_result();
    if ($result instanceof mysqli_result) {
        $rows = $result->fetch_all(MYSQLI_ASSOC);
        // Every value as text, as a plain query answers it.
        array_walk_recursive($rows, function (&$value) { $value = $value === null ? null : (string)$value; });
        echo json_encode($rows);
    } else {
        echo json_encode(['affected_rows' => $statement->affected_rows]);
    }
} catch (mysqli_sql_exception $e) {
    http_response_code(500);
    echo $e->getMessage();
}
