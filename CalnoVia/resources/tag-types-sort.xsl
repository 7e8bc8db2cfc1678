<?xml version="1.0" encoding="utf-8"?>
<!-- Sorts the tag types of a merged tag types file by name; everything else is copied. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="yes" encoding="utf-8"/>
  <xsl:template match="p[@k='tag-types.tag-types']">
    <xsl:copy>
      <xsl:apply-templates select="@*"/>
      <xsl:apply-templates select="p[@k='tag-type']">
        <xsl:sort select="p[@k='tag-type.name']/@v"/>
      </xsl:apply-templates>
      <xsl:apply-templates select="node()[not(self::p[@k='tag-type'])]"/>
    </xsl:copy>
  </xsl:template>
  <xsl:template match="@*|node()">
    <xsl:copy>
      <xsl:apply-templates select="@*|node()"/>
    </xsl:copy>
  </xsl:template>
</xsl:stylesheet>
